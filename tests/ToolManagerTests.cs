/*
 * Drives ToolManager through tool lines played into the driver, so each change passes through
 * SBSDKInstance as in the program. xUnit makes a new instance of the class for each test, and the
 * constructor resets the singleton before Init, so each test starts with its own driver, boards
 * and recorded lists. Pen up calls wait in the dispatcher queue until RunMainThread runs them, and
 * parallel runs are off because the singleton and MainDispatcher are static.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using SBSDKDriver;
using SMARTInkBase;
using SMARTInkBase.SBSDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraleRix.Tests
{
    /// <summary>
    /// ToolManager's jobs, through SBSDKInstance and the driver stand-in as the program joins
    /// them. Board 1 has touch recognition and one-touch reward, board 2 is an SB_MODEL_ED_IFP
    /// with touch input alone, and board 3 takes the mouse only.
    /// </summary>
    public class ToolManagerTests
    {
        /// <summary>
        /// These fragments go inside the tool element; Software carries a source but no mode.
        /// </summary>
        private const string PenMode = "<meta><mode>pen</mode></meta>";
        private const string FingerMode = "<meta><mode>finger</mode></meta>";
        private const string Software = "<meta><source>software</source></meta>";

        private readonly Driver _driver = new Driver();
        private readonly ToolManager _toolManager;
        private readonly List<string> _changes = new List<string>();
        private readonly List<string> _penUps = new List<string>();

        public ToolManagerTests()
        {
            // Binding to this thread's dispatcher keeps queued pen up calls waiting until
            // RunMainThread pumps it.
            MainThreadInvoker.MainDispatcher = Dispatcher.CurrentDispatcher;
            _driver.Play("board 1 SB_MODEL_OTHER 0 0 100 100 touch recognition reward");
            _driver.Play("board 2 SB_MODEL_ED_IFP 100 0 100 100 touch");
            _driver.Play("board 3 SB_MODEL_OTHER 200 0 100 100 mouseonly");
            // The last test expects Init to keep an instance that already exists, so without Reset
            // a test would get the earlier test's instance and its state.
            ToolManager.Reset();
            ToolManager.Init(new SBSDKInstance(_driver), new BoardInfo(_driver));
            _toolManager = ToolManager.GetInstance();
            // Each change is recorded as board/pointer Type:inputs, such as 1/0 Pen:Pen.
            _toolManager.OnToolChange += (boardId, pointerId, tool, inputTypes) => _changes.Add(
                String.Format("{0}/{1} {2}:{3}", boardId, pointerId, tool.ToolType, String.Join(",", inputTypes)));
            _toolManager.PenUpStateChange += (boardId, bPenUp) => _penUps.Add(boardId + ":" + bPenUp);
        }

        private void Change(int boardNum, int pointerId, string type, string meta)
        {
            // Play splits the line into at most four words, so the tool XML stays whole as the
            // fourth; Change(1, 0, "pen", PenMode) plays tool 1 0 <tool
            // type="pen"><meta><mode>pen</mode></meta></tool>.
            _driver.Play(String.Format("tool {0} {1} <tool type=\"{2}\">{3}</tool>", boardNum, pointerId, type, meta));
        }

        private string Changes()
        {
            return String.Join(" | ", _changes);
        }

        /// <summary>
        /// Runs what was queued on the main thread.
        /// </summary>
        private static void RunMainThread()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // Background ranks below Normal, so the Normal pen up calls queued before this item
            // run first, and the frame then stops.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Board 1 expects an extra Selection for Finger and Mouse after a pen mode, while board 2
        /// maps both pen mode and eraser mode to Pen and Finger.
        /// </summary>
        [Theory]
        [InlineData(1, PenMode, InputType.Pen, "1/0 Pen:Pen | 1/0 Selection:Finger,Mouse")]
        [InlineData(2, PenMode, InputType.Finger, "2/0 Pen:Pen,Finger")]
        [InlineData(1, FingerMode, InputType.Finger, "1/0 Pen:Finger")]
        [InlineData(1, "<inputtype><mode>finger</mode></inputtype>", InputType.Finger, "1/0 Pen:Finger")]
        [InlineData(1, "<meta><mode>eraser</mode></meta>", InputType.Eraser, "1/0 Pen:Eraser")]
        [InlineData(2, "<meta><mode>eraser</mode></meta>", InputType.Finger, "2/0 Pen:Pen,Finger")]
        [InlineData(1, "<meta><mode>mouse</mode></meta>", InputType.Mouse, "1/0 Pen:Mouse")]
        public void ModeToolChangeGoesToItsInputTypes(int boardNum, string meta, InputType input, string expected)
        {
            Change(boardNum, 0, "pen", meta);

            Assert.Equal(expected, Changes());
            Assert.Equal(ToolType.Pen, _toolManager.GetToolForBoard(boardNum, input).ToolType);
        }

        [Fact]
        public void FakeToolChangeByTouchRecognitionSendsSelectionOnce()
        {
            // With the flag set, only the first of two equal finger changes on board 2 expects a
            // following Selection.
            _toolManager.FakeToolChangeByTouchRecognition = true;
            Change(2, 0, "pen", FingerMode);
            Change(2, 0, "pen", FingerMode);

            Assert.Equal("2/0 Pen:Finger | 2/0 Selection:Finger,Mouse | 2/0 Pen:Finger", Changes());
            Assert.Equal(ToolType.Pen, _toolManager.GetToolForBoard(2, InputType.Finger).ToolType);
        }

        [Theory]
        [InlineData(2, "", "", "2/0 Pen:Pen,Finger")]
        [InlineData(3, "", "", "3/0 Pen:Pen,Mouse")]
        [InlineData(1, "pen", FingerMode, "1/0 Pen:Finger")]
        [InlineData(1, "eraser", "<meta><mode>eraser</mode></meta>", "1/0 Pen:Finger")]
        [InlineData(1, "pen", PenMode, "1/0 Pen:Pen")]
        public void SoftwareToolChangeTakesModeOfEarlierTool(int boardNum, string earlierType, string earlierMeta, string expected)
        {
            // Software has no mode; with no earlier tool, board 2 expects Pen,Finger and board 3
            // Pen,Mouse, otherwise the earlier mode, though an earlier eraser mode on board 1
            // gives Finger.
            if (earlierType != "")
                Change(boardNum, 0, earlierType, earlierMeta);
            _changes.Clear();

            Change(boardNum, 0, "pen", Software);

            Assert.Equal(expected, Changes());
        }

        /// <summary>
        /// These tools carry no mode; marker is not a ToolType, so FromXML leaves it Undefined,
        /// expected as Selection for all three inputs, and a tool contact source narrows selection
        /// to Pen and Finger.
        /// </summary>
        [Theory]
        [InlineData(1, "eraser", "", "1/0 Eraser:Eraser | 1/0 Selection:Finger,Mouse")]
        [InlineData(2, "pen", "", "2/0 Pen:Pen,Finger")]
        [InlineData(2, "marker", "", "2/0 Selection:Pen,Finger,Mouse")]
        [InlineData(2, "selection", "<meta><source>tool contact</source></meta>", "2/0 Selection:Pen,Finger")]
        public void LegacyToolChangeGoesByToolType(int boardNum, string type, string meta, string expected)
        {
            Change(boardNum, 0, type, meta);

            Assert.Equal(expected, Changes());
        }

        [Fact]
        public void PenOutOfTrayIsSentOnMainThread()
        {
            string penLifted = PenMode + "<device><source>pen tray</source></device>";
            Change(1, 0, "pen", penLifted);
            Change(2, 0, "pen", penLifted);
            // Nothing is recorded yet, as pen up goes through the main thread queue.
            Assert.Empty(_penUps);

            RunMainThread();
            Assert.Equal(new[] { "1:True", "2:True" }, _penUps);
            Assert.True(_toolManager.PenOutOfTray(1));
            // Both boards raised True, yet only board 1 is expected to report the pen out of the
            // tray.
            Assert.False(_toolManager.PenOutOfTray(2));

            Change(1, 0, "selection", "");
            RunMainThread();
            Assert.Equal("1:False", _penUps[2]);
            Assert.False(_toolManager.PenOutOfTray(1));
        }

        [Fact]
        public void QueriesAnswerFromBoardState()
        {
            Change(1, 5, "pen", PenMode);
            InkTool pen = _toolManager.GetToolForBoard(1, InputType.Pen);
            InkTool penTool, fingerTool, mouseTool, eraserTool;

            Assert.Same(pen, _toolManager.GetTool(5));
            Assert.Equal(InputType.Pen, _toolManager.GetInputTypeForPointerId(5));
            Assert.Equal(1, _toolManager.GetBoardIdFromPointerId(5));
            Assert.Equal(0, _toolManager.GetBoardIdFromPointerId(9));
            // Pointer ids the driver never recorded, here 9 and -1, give 0 from its dictionary
            // default.
            Assert.Equal(0, _toolManager.GetBoardIdFromPointerId(-1));
            Assert.True(_toolManager.HasNonCursorToolUp(1));
            Assert.True(_toolManager.GetAssignedToolsForBoard(1, out penTool, out fingerTool, out mouseTool, out eraserTool));
            Assert.Same(pen, penTool);
            Assert.Null(fingerTool);
            Assert.False(_toolManager.GetAssignedToolsForBoard(9, out penTool, out fingerTool, out mouseTool, out eraserTool));

            Change(1, 6, "selection", PenMode);
            // Selection is declared after Pen, so it no longer counts as an ink tool on board 1.
            Assert.False(_toolManager.HasNonCursorToolUp(1));
            Change(1, 7, "pen", FingerMode);
            Assert.Equal(InputType.Finger, _toolManager.GetInputTypeForPointerId(7));
        }

        [Fact]
        public void SetSBSDKToolComesBackFromDriver()
        {
            // This change makes board 2 the driver's last board, so SetTool comes back for it with
            // pointer id -1.
            Change(2, 0, "selection", PenMode);

            _toolManager.SetSBSDKTool(InputType.Finger, ToolType.Eraser, 3, PenColor.Red, false);

            Assert.EndsWith("2/-1 Eraser:Finger", Changes());
            Assert.Equal(ToolType.Eraser, _toolManager.GetToolForBoard(2, InputType.Finger).ToolType);
        }

        [Fact]
        public void ResetFingersToSelectionAndSingleton()
        {
            Change(2, 0, "pen", PenMode);

            _toolManager.ResetFingersToSelection();
            Assert.EndsWith("2/2 Selection:Finger", Changes());
            Assert.Same(InkTool.SelectionTool, _toolManager.GetToolForBoard(2, InputType.Finger));

            // A second Init with another instance keeps the first; only Reset clears it.
            ToolManager.Init(new SBSDKInstance(new Driver()), null);
            Assert.Same(_toolManager, ToolManager.GetInstance());
            ToolManager.Reset();
            Assert.Null(ToolManager.GetInstance());
        }

        [Fact]
        public void UnknownBoardGoesToBoardUnderMouse()
        {
            // Needs an X display and xdotool; (150, 50) lies in board 2's area of x 100–199 and y
            // 0–99, and board 0 is not attached, so the change is expected on board 2.
            Process.Start("xdotool", "mousemove 150 50").WaitForExit();

            Change(0, 7, "pen", PenMode);

            Assert.Equal("2/2 Pen:Pen,Finger", Changes());
        }
    }
}
