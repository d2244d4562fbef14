/*
 * Checks static helpers that read eraser width, tool type and points from annotation fragments,
 * look for a process by name, and convert points and read titles on a real WinForms window. An
 * empty annotation is expected to give 0, Undefined and no points rather than an error.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using SMARTInkBase;
using Xunit;

namespace DraleRix.Tests
{
    public class XmlAnnotHelperTests
    {
        [Fact]
        public void EraserWidthAndToolTypeFromAnnotation()
        {
            // The width comes from the erase element's stroke-width even with a polyline before
            // it.
            Assert.Equal(12, XmlAnnotHelper.GetEraserWidthFromXMLAnnotation("<polyline points=\"1,2\"/><erase stroke-width=\"12\"/>"));
            Assert.Equal(0, XmlAnnotHelper.GetEraserWidthFromXMLAnnotation(""));
            Assert.Equal(ToolType.Eraser, XmlAnnotHelper.GetToolTypeFromXMLAnnotation("<erase stroke-width=\"12\"/>"));
            Assert.Equal(ToolType.Pen, XmlAnnotHelper.GetToolTypeFromXMLAnnotation("<polyline points=\"1,2\"/>"));
            Assert.Equal(ToolType.Undefined, XmlAnnotHelper.GetToolTypeFromXMLAnnotation(""));
        }

        [Fact]
        public void PointsFromAnnotation()
        {
            // Two spaces separate the pairs and one has a fraction; Pen reads the polyline's
            // points, Eraser the erase element's.
            string annotation = "<polyline points=\"1,2  3.5,4\"/><erase points=\"5,6\"/>";

            Assert.Equal(new[] { new Point(1, 2), new Point(3.5, 4) }, XmlAnnotHelper.GetPointsFromXMLAnnotation(annotation, ToolType.Pen));
            Assert.Equal(new[] { new Point(5, 6) }, XmlAnnotHelper.GetPointsFromXMLAnnotation(annotation, ToolType.Eraser));
            Assert.Empty(XmlAnnotHelper.GetPointsFromXMLAnnotation("", ToolType.Pen));
        }

        [Fact]
        public void IsBridgitRunningFindsProcessByName()
        {
            string bridgit = Path.Combine(Path.GetTempPath(), "Bridgit");
            // A copy of sleep under the looked-for name gives a process of that name; the first
            // check needs none to be running.
            File.Copy("/bin/sleep", bridgit, true);
            Assert.False(XmlAnnotHelper.IsBridgitRunning());

            using (Process process = Process.Start(bridgit, "30"))
            {
                Assert.True(XmlAnnotHelper.IsBridgitRunning());
                // Waiting for the exit makes sure the process is gone before the last check.
                process.Kill();
                process.WaitForExit();
            }
            Assert.False(XmlAnnotHelper.IsBridgitRunning());
        }

        [Fact]
        public void WindowHelpersOnRealWindow()
        {
            using (Form form = new Form())
            {
                form.Text = "DraleRix window";
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new System.Drawing.Point(50, 60);
                form.Show();
                // DoEvents lets the form be created and placed before its handle is used.
                Application.DoEvents();
                Point point = new Point(70, 90);

                Assert.True(XmlAnnotHelper.ConvertPointFromScreenToClient(form.Handle, ref point));
                // The form sits at (50, 60), so (70, 90) is expected to become (70 − 50, 90 − 60).
                Assert.Equal(new Point(20, 30), point);
                Assert.False(XmlAnnotHelper.ConvertPointFromScreenToClient(System.IntPtr.Zero, ref point));
                Assert.Equal("DraleRix window", XmlAnnotHelper.GetWindowTitle(form.Handle));
            }
        }
    }
}
