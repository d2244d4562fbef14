/*
 * Declares three user32 entry points and builds two helpers on them: the cursor position as a WPF
 * point, and the screen's DPI scale read from a Graphics made for the desktop handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace SMARTInkBase
{
    /// <summary>
    /// Calls into user32.dll. Under Mono, libuser32.so from stubs/user32 stands in for it.
    /// </summary>
    public static class NativeInteropMethods
    {
        /// <summary>
        /// ScreenToClient rewrites the point in place into the window's client coordinates and
        /// returns false when it cannot.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ScreenToClient(IntPtr hWnd, ref System.Drawing.Point lpPoint);

        [DllImport("user32.dll")]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);
    }

    public static class NativeInteropHelpers
    {
        /// <summary>
        /// The cursor's position on the screen.
        /// </summary>
        public static System.Windows.Point GetMouseLocationEx()
        {
            System.Drawing.Point point;
            NativeInteropMethods.GetCursorPos(out point);
            return new System.Windows.Point(point.X, point.Y);
        }
    }

    /// <summary>
    /// The screen's DPI over 96.
    /// </summary>
    public static class DPIUtils
    {
        public static double DPIX
        {
            get
            {
                // A new Graphics is made and disposed at each read; at 144 DPI the result is 144 /
                // 96 = 1.5.
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                    return graphics.DpiX / 96.0;
            }
        }

        public static double DPIY
        {
            get
            {
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                    return graphics.DpiY / 96.0;
            }
        }
    }
}
