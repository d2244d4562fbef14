// Stand-in for the whiteboard driver's SDK (SBSDK), a device driver that this machine lacks.
// It holds the attached boards and reports the tool changes that the one playing the hardware
// gives it, one line an event (see Play).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SBSDKDriver
{
    /// <summary>
    /// A board that the driver reports as attached.
    /// </summary>
    public class Board
    {
        public int Number { get; set; }
        public string Model { get; set; }
        public Rectangle ScreenArea { get; set; }
        public bool TouchInput { get; set; }
        public bool TouchRecognition { get; set; }
        public bool OneTouchReward { get; set; }
        public bool MouseOnly { get; set; }
    }

    /// <summary>
    /// A tool change: the board, the pointer id (-1 for the whole board) and the tool XML.
    /// </summary>
    public delegate void XmlToolChangeHandler(int boardNum, int pointerId, string xmlTool);

    public class Driver
    {
        private Dictionary<int, Board> _boards = new Dictionary<int, Board>();
        private Dictionary<int, int> _pointerBoards = new Dictionary<int, int>();
        private int _lastBoard;

        public event XmlToolChangeHandler XmlToolChange;

        /// <summary>
        /// The attached boards by number.
        /// </summary>
        public Dictionary<int, Board> Boards
        {
            get
            {
                return _boards;
            }
        }

        /// <summary>
        /// The board a pointer id came from, 0 for a pointer id it does not know.
        /// </summary>
        public int GetBoardIdFromPointerId(int pointerId)
        {
            int boardNum;
            _pointerBoards.TryGetValue(pointerId, out boardNum);
            return boardNum;
        }

        /// <summary>
        /// Sets a tool from software; it comes back as a tool change for the whole board that last
        /// reported one.
        /// </summary>
        public void SetTool(string xmlTool)
        {
            RaiseToolChange(_lastBoard, -1, xmlTool);
        }

        /// <summary>
        /// Takes one event of the hardware:
        ///   board NUMBER MODEL X Y WIDTH HEIGHT [touch] [recognition] [reward] [mouseonly]
        ///   tool BOARD POINTER_ID TOOL_XML
        /// </summary>
        public void Play(string line)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;

            if (words[0] == "board")
            {
                words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                List<string> capabilities = new List<string>(words.Skip(7));
                Board board = new Board();
                board.Number = Int32.Parse(words[1]);
                board.Model = words[2];
                board.ScreenArea = new Rectangle(Int32.Parse(words[3]), Int32.Parse(words[4]),
                    Int32.Parse(words[5]), Int32.Parse(words[6]));
                board.TouchInput = capabilities.Contains("touch");
                board.TouchRecognition = capabilities.Contains("recognition");
                board.OneTouchReward = capabilities.Contains("reward");
                board.MouseOnly = capabilities.Contains("mouseonly");
                _boards[board.Number] = board;
            }
            else if (words[0] == "tool")
            {
                int boardNum = Int32.Parse(words[1]);
                int pointerId = Int32.Parse(words[2]);
                _pointerBoards[pointerId] = boardNum;
                RaiseToolChange(boardNum, pointerId, words[3]);
            }
            else
            {
                throw new FormatException("Unknown event: " + line);
            }
        }

        private void RaiseToolChange(int boardNum, int pointerId, string xmlTool)
        {
            _lastBoard = boardNum;
            if (XmlToolChange != null)
                XmlToolChange(boardNum, pointerId, xmlTool);
        }
    }
}
