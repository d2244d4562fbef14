/*
 * Answers capability and model queries by looking each board number up in the driver's Boards
 * dictionary at every call, so boards the driver adds later are seen at once. All four capability
 * checks go through Has, which gives false for a number the driver does not hold, while
 * WindowLocation scans every board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SBSDKDriver;

namespace SMARTInkBase
{
    /// <summary>
    /// Answers what the driver reports of its attached boards. A board that is not attached
    /// supports nothing.
    /// </summary>
    public class BoardInfo
    {
        private Driver _driver;

        public BoardInfo(Driver driver)
        {
            _driver = driver;
        }

        public BoardModels BoardModelNumber(int boardNum)
        {
            Board board = GetBoard(boardNum);
            // The model text must equal the enum name exactly, case included; a missing board or
            // any other text gives SB_MODEL_OTHER.
            if (board != null && board.Model == BoardModels.SB_MODEL_ED_IFP.ToString())
                return BoardModels.SB_MODEL_ED_IFP;
            return BoardModels.SB_MODEL_OTHER;
        }

        public bool SupportsTouchInput(int boardNum)
        {
            return Has(boardNum, board => board.TouchInput);
        }

        public bool SupportsTouchRecognition(int boardNum)
        {
            return Has(boardNum, board => board.TouchRecognition);
        }

        public bool SupportsOneTouchReward(int boardNum)
        {
            return Has(boardNum, board => board.OneTouchReward);
        }

        public bool IsBoardOnlySupportMouse(int boardNum)
        {
            return Has(boardNum, board => board.MouseOnly);
        }

        /// <summary>
        /// The numbers of the boards whose screen area holds the point.
        /// </summary>
        public List<int> WindowLocation(Point pt)
        {
            // Coordinates are truncated, and Rectangle.Contains takes the left and top edges but
            // not the right and bottom, so with boards at x 0–99 and 100–199 the point (100, 50)
            // gives [2]; no match gives an empty list.
            return _driver.Boards.Values.Where(board => board.ScreenArea.Contains((int)pt.X, (int)pt.Y))
                .Select(board => board.Number).ToList();
        }

        private bool Has(int boardNum, Func<Board, bool> capability)
        {
            Board board = GetBoard(boardNum);
            return board != null && capability(board);
        }

        private Board GetBoard(int boardNum)
        {
            Board board;
            _driver.Boards.TryGetValue(boardNum, out board);
            return board;
        }
    }
}
