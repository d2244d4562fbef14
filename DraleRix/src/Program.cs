using System;
using System.Windows.Threading;
using SBSDKDriver;
using SMARTInkBase;
using SMARTInkBase.SBSDK;

namespace DraleRix
{
    /// <summary>
    /// Starts DraleRix: connects to the whiteboard driver, keeps each board's tools with
    /// ToolManager, and writes each tool change and pen up change on standard output.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            MainThreadInvoker.MainDispatcher = dispatcher;

            Driver driver = new Driver();
            ToolManager.Init(new SBSDKInstance(driver), new BoardInfo(driver));
            ToolManager toolManager = ToolManager.GetInstance();
            toolManager.OnToolChange += (boardId, pointerId, tool, inputTypes) =>
                Console.WriteLine("tool change: board {0}, pointer {1}, {2} for [{3}]",
                    boardId, pointerId, tool.ToolType, String.Join(", ", inputTypes));
            toolManager.PenUpStateChange += (boardId, bPenUp) =>
                Console.WriteLine("pen up: board {0}, {1}", boardId, bPenUp);

            // Each line of input is one event of the hardware. After each, the main thread runs
            // what the event queued on it, such as the pen up state.
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                driver.Play(line);
                DispatcherFrame frame = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
            }
        }
    }
}
