using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SMARTInkBase;
using SMARTInkBase.SBSDK;

namespace DraleRix
{
    /// <summary>
    /// Keep track of the current tool and notifies DraleRix when things change...
    /// </summary>
    public class ToolManager
    {
        #region fields

        /// <summary>
        /// Single shared instance created by Init; stays null until Init runs and again after
        /// Reset, so GetInstance callers can see null.
        /// </summary>
        private static ToolManager _instance;

        private SBSDKInstance _sbsdkInstance;
        private BoardInfo _boardInfoInstance;

        /// <summary>
        /// Per-board tool state keyed by board number. An entry is created the first time a board
        /// sends a tool change or a pen state update, and entries are never removed.
        /// </summary>
        private Dictionary<int, BoardToolState> m_boardState = new Dictionary<int, BoardToolState>();

        internal event ToolChangeEventHandler OnToolChange;
        internal event PenUpStateChangedForBoard PenUpStateChange;

        public bool FakeToolChangeByTouchRecognition { get; set; }

        private InkTool previousTool;   // There is a bug where IWB sends one touch for finger, but the previous eraser tool.
                                        // This causes the eraser tool to use the finger/selection tool reward.  So we need to cache
                                        // the previous tool.

        #endregion

        #region constructors

        private ToolManager(SBSDKInstance sbsdkInstance, BoardInfo boardInfoInstance)
        {
            // The SDK instance has to be stored before the handler is attached, because the
            // finalizer detaches from the same instance.
            _sbsdkInstance = sbsdkInstance;

            _sbsdkInstance.ToolChange += sbConnector_ToolChanged;

            _boardInfoInstance = boardInfoInstance;

            FakeToolChangeByTouchRecognition = false;
        }

        /// <summary>
        /// Detaches the tool change handler. While the SDK instance still holds this handler, it
        /// keeps this object reachable, so the finalizer only runs once the SDK instance is itself
        /// unreachable.
        /// </summary>
        ~ToolManager()
        {
            _sbsdkInstance.ToolChange -= sbConnector_ToolChanged;
        }

        /// <summary>
        /// Only the first call builds the instance. Later calls ignore their arguments until Reset
        /// clears it.
        /// </summary>
        internal static void Init(SBSDKInstance sbsdkInstance, BoardInfo boardInfoInstance)
        {
            if (_instance == null)
                _instance = new ToolManager(sbsdkInstance, boardInfoInstance);
        }

        public static ToolManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Clears the singleton and unhooks the old instance's ToolChange handler, so that
        /// instance no longer receives tool changes after a later Init.
        /// </summary>
        public static void Reset()
        {
            if (_instance != null)
                _instance._sbsdkInstance.ToolChange -= _instance.sbConnector_ToolChanged;
            _instance = null;
        }


        #endregion

        /// <summary>
        /// Translates one driver tool change into the set of input types (pen, finger, eraser,
        /// mouse) the tool applies to. It records the result in the board's state, raises the pen
        /// up state and tool change events, and may then send a second selection tool change for
        /// finger and mouse.
        /// </summary>
        void sbConnector_ToolChanged(int boardNum, int pointerId, ToolType toolType, string xmlTool)
        {
            // Without board info none of the capability checks below can run, so the tool change
            // is dropped.
            if (_boardInfoInstance == null) return;

            // HACK HACK HACK
            // SDOSD-4485 Mouse doesn't work on single arm boards.
            // This is a hack because the SB SDK doesn't tell us which board the tool change is on in this situation.
            // And if it did, it would be incorrect becase we are sending mouse input as coming from the IWB.
            // So instead send the tool change to all boards located at the current mouse location
            if ((boardNum == 0) && (_boardInfoInstance != null))
            {
                // Board number 0 means the board is unknown. The change is re-dispatched to every
                // board under the mouse, with each board id passed as both board number and
                // pointer id, and the unknown board itself is never recorded. A board id of 0 in
                // the returned list would make this recurse again.
                System.Windows.Point mousePt = NativeInteropHelpers.GetMouseLocationEx();

                // A null or empty list drops the change without updating any state.
                List<int> boardIds = _boardInfoInstance.WindowLocation(mousePt);
                if (boardIds != null)
                {
                    foreach (int boardID in boardIds)
                        sbConnector_ToolChanged(boardID, boardID, toolType, xmlTool);
                }
                return;
            }
            // END HACKD

            InkTool tool = InkTool.FromXML(xmlTool);

            // A tool that parses as Undefined is treated as the selection tool, so it also picks
            // up the mouse input type further down.
            if (tool.ToolType == ToolType.Undefined)
                tool.ToolType = ToolType.Selection;  // Cover 3 series case where some boards send an undefined tool.  0x1F

            // The input types that the new tool is assigned to. If this stays empty, the tool
            // still goes into the pointer map and is sent to listeners, but no per-input-type tool
            // changes.
            List<InputType> inputTypes = new List<InputType>();

            // Hack to get around SB driver bug.
            // On Finger changes, Driver sends <source>software</source> rather than its normal <mode>finger</mode>

            string inputModeString = ToolManagerHelper.GetToolMetaDataMode(xmlTool);
            // The meta source is used as a fallback only when no mode is present. The value
            // "software" triggers the heuristics below.
            string sourceString = ToolManagerHelper.GetToolMetaDataSource(xmlTool);
            string metaInputTypeString = ToolManagerHelper.GetMetaInputType(xmlTool);

            // The driver has an inconsistent implementation causing <mode> to sometimes not be in the tool meta, and instead be in the
            // <inputtype> meta. Let's check for it here and adjust our input mode string for the rest of the logic.
            if (string.IsNullOrEmpty(inputModeString))
                inputModeString = metaInputTypeString;

            // When set, a selection tool for finger and mouse is sent right after the real tool,
            // so that finger input does not keep the pen's tool.
            bool bOneTouchRewardOverride = false;

            // The mode-based branch is taken first. The source and legacy branches run only when
            // there is no mode at all.
            if (!string.IsNullOrEmpty(inputModeString))
            {
                if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                {
                    // Keeps the latest mode-tagged tool, so that a later "software" change can be
                    // resolved from the mode of that earlier tool.
                    previousTool = tool;
                }

                // Mode strings are compared case-sensitively here, while the source string is
                // lowercased before comparison.
                if (inputModeString == "pen")
                {
                    inputTypes.Add(InputType.Pen);
                    if (!_boardInfoInstance.SupportsTouchRecognition(boardNum) && _boardInfoInstance.SupportsTouchInput(boardNum))
                    {
                        // Pen tool changes may send both Finger and Pen on legacy SiB DisplayPort boards without touch recognition firmware.
                        // This is a terrible hack to assume that most tool changes include a pen cursor change, which is true
                        // of virtually all use cases (the only exceptions being in factor, and having a pen out of the tray, which ignores input in SA & iQ),
                        // and that all boards without touch recognition support firmware/driver behavior.  This ignores all of the edge cases
                        // with input sources and software tool changes, which seem to be handled properly through the rest of the logic in
                        // this function.
                        // As of IL 18.6 this actually no longer quite works reliably with Ed 6's, so in addition, let's also push a finger for 
                        // finger reward.  All the other edge cases outlined above seem to work fine with this approach.

                        inputTypes.Add(InputType.Finger);
                    }
                    else
                    {
                        // Reached for boards with touch recognition, or boards without touch
                        // input. Finger input then gets its tool from the selection override sent
                        // at the end.
                        if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                            bOneTouchRewardOverride = true; // Don't want finger tool reward - OTR takes care of hover/touch/erase.
                    }
                    
                }
                else if (inputModeString == "finger")
                {
                    inputTypes.Add(InputType.Finger);
                }
                else if (inputModeString == "eraser")
                {
                    // Boards without touch recognition have no separate eraser input, so the
                    // eraser tool goes to pen and finger. If a board has neither capability,
                    // nothing is added.
                    if (_boardInfoInstance.SupportsTouchRecognition(boardNum))
                    {
                        inputTypes.Add(InputType.Eraser);
                    }
                    else if (_boardInfoInstance.SupportsTouchInput(boardNum))
                    {
                        inputTypes.Add(InputType.Pen);
                        inputTypes.Add(InputType.Finger);
                    }
                }
                else if (inputModeString == "mouse")
                {
                    inputTypes.Add(InputType.Mouse);
                }
            }
            else if (!String.IsNullOrEmpty(sourceString) && sourceString.ToLower() == "software")
            {
                // On one-touch-reward boards, a software change reuses the mode of the cached
                // tool. Finger is added for a finger mode, or for an eraser tool in eraser mode;
                // pen is added for a pen mode. Any other mode adds nothing.
                if ((_boardInfoInstance.SupportsOneTouchReward(boardNum)) && (previousTool != null))
                {
                    if ((previousTool.Mode == "finger") || ((previousTool.ToolType == ToolType.Eraser) && (previousTool.Mode == "eraser")))
                        inputTypes.Add(InputType.Finger);
                    if (!inputTypes.Contains(InputType.Pen) && (previousTool.Mode == "pen"))
                        inputTypes.Add(InputType.Pen);
                }
                else
                {
                    // Without a cached tool, or on boards without one-touch reward, a software
                    // change is applied to every input the board has.
                    inputTypes.Add(InputType.Pen);
                    if (_boardInfoInstance.SupportsTouchInput(boardNum))
                        inputTypes.Add(InputType.Finger);
                    // This null check always passes, because the handler returned earlier when
                    // board info was null.
                    if ((_boardInfoInstance != null) && (_boardInfoInstance.IsBoardOnlySupportMouse(boardNum))
                            && !inputTypes.Contains(InputType.Mouse))
                        inputTypes.Add(InputType.Mouse);
                }
            }
            else
            {
                // Otherwise, we are dealing with the legacy SB SDK tool changes.
                // Note that in firmware/driver that supports touch recognition, we don't use this data.

                // Once we decide to support all of old SDK's tool changes, need to clear previousTool here.
                previousTool = null;

                // Legacy tool changes map by tool type alone. Tool types other than eraser, pen
                // and selection add no input types here.
                switch (tool.ToolType)
                {
                    case ToolType.Eraser:
                        if (_boardInfoInstance.SupportsTouchRecognition(boardNum))
                        {
                            inputTypes.Add(InputType.Eraser);
                        }
                        else if (_boardInfoInstance.SupportsTouchInput(boardNum))
                        {
                            inputTypes.Add(InputType.Pen);
                            inputTypes.Add(InputType.Finger);
                        }
                        else
                        {
                            inputTypes.Add(InputType.Pen);
                        }

                        // The eraser override happens even when the eraser went to pen and finger.
                        // The selection tool sent afterwards then replaces the finger assignment
                        // again.
                        if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                            bOneTouchRewardOverride = true; // Don't want finger tool reward - OTR takes care of hover & touch.

                        break;
                    case ToolType.Pen:
                        inputTypes.Add(InputType.Pen);
                        if (!_boardInfoInstance.SupportsTouchRecognition(boardNum) && _boardInfoInstance.SupportsTouchInput(boardNum))
                        {
                            inputTypes.Add(InputType.Finger);
                            // On boards that send pen changes to finger as well, the fake touch
                            // override is cancelled so it cannot undo that finger assignment.
                            FakeToolChangeByTouchRecognition = false;
                        }
                        else
                        {
                            if (_boardInfoInstance.SupportsOneTouchReward(boardNum))
                                bOneTouchRewardOverride = true; // Don't want finger tool reward - OTR takes care of touch.
                        }
                        break;
                    case ToolType.Selection:
                        inputTypes.Add(InputType.Pen);
                        if (!_boardInfoInstance.SupportsTouchRecognition(boardNum) && _boardInfoInstance.SupportsTouchInput(boardNum))
                        {
                            inputTypes.Add(InputType.Finger);
                        }
                        break;
                }
            }

            // On older legacy firmware/driver only, Cursor tool change is the only way to get into mouse mode, so we need to add here.
            if (tool.ToolType == ToolType.Selection)
            {
                // A selection tool also takes the mouse unless the source is exactly "tool
                // contact". A null source counts as no contact. This applies to all three branches
                // above.
                if (!inputTypes.Contains(InputType.Mouse) && (sourceString == null || sourceString != "tool contact"))
                    inputTypes.Add(InputType.Mouse);
            }

            // Mapping of active inputType to current tool
            BoardToolState toolState;
            // Creates the board's state when the board first sends a tool change.
            if (!m_boardState.TryGetValue(boardNum, out toolState))
            {
                toolState = new BoardToolState();
                m_boardState[boardNum] = toolState;
            }

            InputType[] inputTypeArray = inputTypes.ToArray();
            // State is updated before any listener is told, so a handler that queries GetTool or
            // GetToolForBoard already sees the new tool.
            toolState.ProcessToolChange(boardNum, pointerId, tool, inputTypeArray);

            // Send pen out state
            if ((String.IsNullOrEmpty(inputModeString) && toolType != ToolType.Eraser) || toolType == ToolType.Pen)
                UpdatePenState(boardNum, toolType, xmlTool);

            // Send Input Sources
            SendToolChange(boardNum, pointerId, tool, inputTypeArray);

            // Send override tools if applicable
            if (bOneTouchRewardOverride || FakeToolChangeByTouchRecognition)
            {
                // Finger and mouse are always both overridden together.
                InputType[] inputTypeOverrideArray = new InputType[] { InputType.Finger, InputType.Mouse };

                InkTool overrideFingerTool = new InkTool();
                // Back-dating the override keeps its timestamp older than the real tool, so
                // timestamp comparisons such as the one in GetInputTypeForPointerId prefer the
                // real tool. This override is only sent to listeners and is never written into the
                // board state.
                overrideFingerTool.CreationTimestamp = overrideFingerTool.CreationTimestamp.AddMinutes(-10); // Force timestamp for internal tool timestamp check.
                overrideFingerTool.SetSelectionTool();
                SendToolChange(boardNum, pointerId, overrideFingerTool, inputTypeOverrideArray);
                // Fake touch recognition lasts for a single tool change and is cleared once it has
                // been used.
                FakeToolChangeByTouchRecognition = false; // Set flag fall back to driver
            }
        }

        /// <summary>
        /// A call with no subscribers is ignored. Handlers run synchronously on the caller's
        /// thread.
        /// </summary>
        internal void SendToolChange(int boardNum, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            if (OnToolChange != null)
                OnToolChange(boardNum, pointerId, tool, inputTypes);
        }

        internal void SendPenUpStateChange(int boardNum, bool bPenUp)
        {
            try
            {
                // This is the target of the main thread invocations queued in UpdatePenState, so
                // it runs on the main thread. Exceptions are logged and then rethrown.
                if (PenUpStateChange != null)
                    PenUpStateChange(boardNum, bPenUp);
            }
            catch (Exception ex)
            {
                Logger.LogException("ToolManager:SendPenUpStateChange", ex);
                // Rethrowing with throw (ex) resets the exception's stack trace to this method.
                throw (ex);
            }
        }

        /// <summary>
        /// Works out whether the pen is out of its tray, and queues the notification on the main
        /// thread instead of raising it inline.
        /// </summary>
        private void UpdatePenState(int boardNum, ToolType toolType, string xmlTool)
        {
            string deviceMetaDataSource = ToolManagerHelper.GetMetaSource(xmlTool);
            string toolMetaDataSource = ToolManagerHelper.GetToolMetaDataSource(xmlTool);

            // Legacy support has no device meta in tool changes.
            if (String.IsNullOrEmpty(deviceMetaDataSource))
            {
                //NOTE: Original code ALWAYS kept track of tool changes based on tool type passed in
                //      from sbconnector_ToolChanged.
                BoardToolState toolState = null;
                if (!m_boardState.TryGetValue(boardNum, out toolState))
                {
                    toolState = new BoardToolState();
                    m_boardState[boardNum] = toolState;
                }

                // Set the Pen State
                bool hasPenUp = (toolType != ToolType.Selection);
                if (!toolState.HasPenUp && toolType == ToolType.Eraser)
                {
                    // Relies on ProcessToolChange having already stored this change's pen tool,
                    // which the caller does before it calls this method.
                    hasPenUp = toolState.PenTool != null && toolState.PenTool.ToolType != ToolType.Selection;
                }
                // The stored flag is updated right away, while listeners only hear about it later
                // through BeginInvoke.
                toolState.HasPenUp = hasPenUp;

                MainThreadInvoker.BeginInvoke(new PenUpStateChangedForBoard(SendPenUpStateChange), boardNum, hasPenUp);
            }
            else
            {
                //NOTE: 278157 - Refactoring of BoardToolState to work with several board configurations
                BoardToolState toolState = null;
                if (!m_boardState.TryGetValue(boardNum, out toolState))
                {
                    toolState = new BoardToolState();
                    m_boardState[boardNum] = toolState;
                }

                // Device-meta path: this only ever reports the pen as up, and it never writes
                // HasPenUp, so the report can repeat on every qualifying change.
                bool hasPenUp = toolState.HasPenUp;
                if (!hasPenUp && (toolState.PenTool != null && toolState.PenTool.ToolType != ToolType.Selection))    // Otherwise if Pen is cursor tool, or pen mode set out of tray, we've already processed the event.
                {
                    MainThreadInvoker.BeginInvoke(new PenUpStateChangedForBoard(SendPenUpStateChange), boardNum, true);
                }
            }
        }

        public bool PenOutOfTray(int boardNum)
        {
            // Boards of this model always report the pen as in the tray, whatever state is stored.
            if (_boardInfoInstance.BoardModelNumber(boardNum) == BoardModels.SB_MODEL_ED_IFP)
                return false;

            // The pen counts as out when the flag is set, or when the pen holds any tool other
            // than selection. An unknown board returns false.
            return (m_boardState.ContainsKey(boardNum)
                && (m_boardState[boardNum].HasPenUp ||
                (m_boardState[boardNum].PenTool != null && m_boardState[boardNum].PenTool.ToolType != ToolType.Selection)));
        }

        /// <summary>
        /// Changes all finger ink users on all boards to current selection tool.
        /// This is used when Apps like Bridgit steal mouse input
        /// so we don't get confused about who has what tool associated to them 
        /// when they come back.
        /// </summary>
        internal void ResetFingersToSelection()
        {
            // Each board is reset under its own id used as the pointer id, which matches how the
            // board-number-0 path records tool changes.
            InputType[] finger = new InputType[] {InputType.Finger};
            foreach (KeyValuePair<int, BoardToolState> kvp in m_boardState)
            {
                // The stored state is updated before listeners are notified, just as in the tool
                // change handler.
                kvp.Value.ProcessToolChange(kvp.Key, kvp.Key, InkTool.SelectionTool, finger);
                SendToolChange(kvp.Key, kvp.Key, InkTool.SelectionTool, finger);
            }
        }

        /// <summary>
        /// Returns the current InkTool for a pointer id.
        /// 
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns>Returns null if input type not found.</returns>
        public InkTool GetTool(int pointerId)
        {
            int boardId = GetBoardIdFromPointerId(pointerId);

            // Board 0 covers negative pointer ids and pointers the SDK cannot place, and the
            // pointer id is then tried as the board id. For a negative id such as -1, that lookup
            // finds no board, so the result is null.
            if (boardId == 0)
                boardId = pointerId; // Deal with the case where we use a SguDemoAtPoint test harness instead of real tool change.

            BoardToolState toolState = null;
            if (m_boardState.TryGetValue(boardId, out toolState))
            {
                // Looks up the pointer id first, then falls back to the entry stored under the
                // pointer's board id.
                return toolState.GetToolForPointerId(pointerId);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the current InkTool for a board and input type.
        /// 
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="type"></param>
        /// <returns>Returns null if board not found.</returns>
        public InkTool GetToolForBoard(int boardId, InputType type)
        {
            BoardToolState toolState = null;
            if (m_boardState.TryGetValue(boardId, out toolState))
            {
                switch (type)
                {
                    case InputType.Finger:
                        return toolState.FingerTool;
                    case InputType.Mouse:
                        return toolState.MouseTool;
                    case InputType.Pen:
                        return toolState.PenTool;
                    case InputType.Eraser:
                        return toolState.EraserTool;
                }
                // Reached only for input types outside the four handled above. The result can be
                // null until a tool change has arrived with pointer id -1.
                return toolState.LastTool;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Does this board have at least one input type with an ink tool set. True if yes, otherwise false.
        /// </summary>
        /// <param name="boardId">The board to check</param>
        /// <returns></returns>
        public bool HasNonCursorToolUp(int boardId)
        {
            // Counts only tool types that sort below Selection in the enum and are not Tray, so
            // this relies on the declared order of ToolType.
            BoardToolState toolState = null;

            bool result = false;
            if (m_boardState.TryGetValue(boardId, out toolState))
            {
                if (toolState.FingerTool != null)
                    result |= (toolState.FingerTool.ToolType < ToolType.Selection)
                        && (toolState.FingerTool.ToolType != ToolType.Tray);

                if (toolState.PenTool != null)
                    result |= (toolState.PenTool.ToolType < ToolType.Selection)
                        && (toolState.PenTool.ToolType != ToolType.Tray);

                if (toolState.MouseTool != null)
                    result |= (toolState.MouseTool.ToolType < ToolType.Selection)
                        && (toolState.MouseTool.ToolType != ToolType.Tray);  // Mouse tool change from IWB won't normally send a cursor.
            }

            return result;
        }

        /// <summary>
        /// Returns the assigned InkTools for a board in the output parameters
        /// </summary>
        /// <param name="boardId">The board to check for.</param>
        /// <param name="penTool">InkTool tied to pen input</param>
        /// <param name="fingerTool">InkTool tied to finger input</param>
        /// <param name="mouseTool">InkTool tied to mouse input</param>
        /// <param name="eraserTool">InkTool tied to eraser input</param>
        /// <returns>Returns true if board is found and tools are valid, otherwise false.</returns>
        /// <remarks>At this time the order of inputs on board doesn't matter as not all boards support same inputs.
        /// On a Bridgit setup for example, data input port takes the mouse port and the stylus at the same port.
        /// This is true for most single arm boards. Previously just a foreach loop through the InputTool sources
        /// was done which would get whatever inks first and assign it to the finger inks, and assign other to data.
        /// On a Bridgit board, that could mean just the nav tool was received for the board, however the app 
        /// may need to use the IWB's ink tools because the messages won't be forwarded to it. </remarks>
        public bool GetAssignedToolsForBoard(int boardId, out InkTool penTool, out InkTool fingerTool,
            out InkTool mouseTool, out InkTool eraserTool)
        {
            BoardToolState toolState = null;
            eraserTool = null;
            // All four outputs start as null, so a missing board yields nulls along with false.
            penTool = fingerTool = mouseTool = null;

            // The first key value in the dictionary should be the one board for the board we
            // track. This fixes the Bridgit inputs as it puts the mouse port first then the data port.
            // For usability, we should always be the et tool for the data input first.
            // Although things work fine with new BoardToolState() and GetToolForPointer(),
            // I am leaving this function in because of how entrenched it is now.
            if (m_boardState.TryGetValue(boardId, out toolState))
            {
                penTool = toolState.PenTool;
                mouseTool = toolState.MouseTool;
                fingerTool = toolState.FingerTool;
                eraserTool = toolState.EraserTool;

                // A return of true only means the board has state. Any of the four tools can still
                // be null.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the board id from the pointer id.
        /// </summary>
        /// <param name="pointerId">Pointer id value</param>
        /// <returns>Returns board id or 0 if input not found.</returns>
        public int GetBoardIdFromPointerId(int pointerId)
        {
            // Negative pointer ids belong to the mouse and never reach the SDK.
            if (pointerId < 0)
                return 0; //Mouse will always be the default arm for mouse operations.

            return _sbsdkInstance.GetBoardIdFromPointerId(pointerId);
        }

        /// <summary>
        /// Returns the current input type for a pointer id.
        /// </summary>
        /// <param name="pointerId"></param>
        public InputType GetInputTypeForPointerId(int pointerId)
        {
            // Matching is by reference: the pointer's tool is compared with each assigned tool
            // object. Since several inputs can share one tool instance, the check order pen,
            // finger, eraser settles ties.
            InkTool tool = GetTool(pointerId);
            
            // Board 0 falls back to the pointer id as the board id, as GetTool does.
            int boardId = GetBoardIdFromPointerId(pointerId);
            if (boardId == 0)
                boardId = pointerId;

            InkTool assignedPenTool, assignedFingerTool, assignedMouseTool, assignedEraserTool;
            GetAssignedToolsForBoard(boardId, out assignedPenTool,
                out assignedFingerTool, out assignedMouseTool, out assignedEraserTool);

            if (tool == assignedPenTool)
                return InputType.Pen;
            else if (tool == assignedFingerTool)
                return InputType.Finger;
            else if (tool == assignedEraserTool)
                return InputType.Eraser;

            // If nothing matches, the more recently created of the pen and finger tools wins. On
            // equal timestamps the finger wins.
            if ((assignedPenTool != null) && (assignedFingerTool != null))
            {
                if (assignedPenTool.CreationTimestamp > assignedFingerTool.CreationTimestamp)
                    return InputType.Pen;
                return InputType.Finger;
            }

            // Also returned when either the pen or the finger tool is null.
            return InputType.Pen; // Arbitrary / to assign an input
        }

        /// <summary>
        /// Sets the tool for the current board.
        /// </summary>
        /// <param name="inputType">Type of tool, finger or pen.</param>
        /// <param name="tool">The current tool.</param>
        /// <param name="width">Current line width.</param>
        /// <param name="color">Current color of the tool.</param>
        /// <param name="isHighlighter">Is this tool a highlighter?</param>
        public void SetSBSDKTool(InputType inputType, ToolType tool, int width, PenColor color, bool isHighlighter)
        {
            // Passes the call straight to the SDK. Local board state changes only when a tool
            // change comes back through the ToolChange event.
            _sbsdkInstance.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
        }
    }

    /// <summary>
    /// Maintains the current tool for a given board, for finger and pen input.
    /// </summary>
    public class BoardToolState
    {
        #region fields

        private InkTool _penTool;
        private InkTool _fingerTool;
        private InkTool _mouseTool;
        private InkTool _eraserTool;
        private InkTool _lastTool;

        // We do a lot of map lookups while we are getting input.
        // So in process tool change, we will handle pen/finger/mouse in optimized getter/setters inside
        // this class. This should improve performance a fair amount over using a dictionary.
        // Although not currently respected as separate instances in the rest of the input stream,
        // to the Board is a combination of not only the Left & Right Arms, but also the Bottom Arm,
        // the Pen, & the Eraser. These will act as an overal tool this class maintains for top level
        // fast lookups to get around the performance cost of using a dicitonary.
        //
        // Also, any more input types need checking for this.
        private Dictionary<int, InkTool> m_toolMap = new Dictionary<int, InkTool>();
        #endregion

        #region public
        /// <summary>
        /// True if tracked board has Pen out of its tray. Otherwise false.
        /// </summary>
        public bool HasPenUp { get; set; }

        /// <summary>
        /// Returns the last reported InkTool for the pen.
        /// </summary>
        public InkTool PenTool
        {
            get
            {
                return _penTool;
            }
        }

        /// <summary>
        /// Returns the last reported InkTool for the finger.
        /// </summary>
        public InkTool FingerTool
        {
            get
            {
                return _fingerTool;
            }
        }

        /// <summary>
        /// Returns the last reported InkTool for the mouse.
        /// </summary>
        public InkTool MouseTool
        {
            get
            {
                return _mouseTool;
            }
        }

        /// <summary>
        /// Returns the last reported InkTool for the eraser.
        /// </summary>
        public InkTool EraserTool
        {
            get
            {
                return _eraserTool;
            }
        }

        /// <summary>
        /// Returns the last reported InkTool received for this board, including cases
        /// where we can't discriminate the input type of the board for display mode, in tray, etc.
        /// </summary>
        public InkTool LastTool
        {
            get
            {
                return _lastTool;
            }
        }
        
        /// <summary>
        /// All pointer ids use this board's source along with assigned InkTool.
        /// Key is the pointerId, input value is the inkTool.
        /// </summary>
        public Dictionary<int, InkTool> ToolMap
        {
            get
            {
                return m_toolMap;
            }
        }

        /// <summary>
        /// Gets the InkTool associated with the given pointer id, falling back to the
        /// pointer's board id.
        /// </summary>
        /// <param name="pointerId">Pointer id value</param>
        /// <returns>Returns InkTool if pointerId found, otherwise null.</returns>
        public InkTool GetToolForPointerId(int pointerId)
        {
            InkTool returnedTool = null;
            if (!m_toolMap.TryGetValue(pointerId, out returnedTool))
            {
                // This calls through the singleton, so it fails if ToolManager has been reset or
                // was never initialized.
                m_toolMap.TryGetValue(ToolManager.GetInstance().GetBoardIdFromPointerId(pointerId), out returnedTool);
            }
            return returnedTool;
        }

        /// <summary>
        /// Updates Board State
        /// </summary>
        /// <param name="boardId">The board we are updating state for.</param>
        /// <param name="pointerId">The pointerId, Board, or Sub board id.</param>
        /// <param name="tool">The new tool.</param>
        /// <param name="inputTypes">The input types the new tool applies to.</param>
        public void ProcessToolChange(int boardId, int pointerId, InkTool tool, InputType[] inputTypes)
        {
            // Write to tool map
            if (pointerId != -1)
                m_toolMap[pointerId] = tool;
            else
            {
                // A pointer id of -1 stands for the whole board. Only this case updates LastTool.
                m_toolMap[boardId] = tool; // SDSD-4679: Needed for eraser check.
                _lastTool = tool;
            }

            // Each input type is assigned on its own, so passing the same type twice does nothing
            // more.
            foreach (InputType inputType in inputTypes)
            {
                // Handle the most common input mode first, as it allows the compiler to branch-predict.
                if (inputType == InputType.Pen)
                    _penTool = tool;
                else if (inputType == InputType.Finger)
                    _fingerTool = tool;
                else if (inputType == InputType.Mouse)
                    _mouseTool = tool;
                else if (inputType == InputType.Eraser)
                    _eraserTool = tool;
            }
        }
        #endregion
    }

    public class XmlAnnotHelper
    {
        // A static helper class for a couple legacy annotation parsing helper functions.
        public static int GetEraserWidthFromXMLAnnotation(string annotationXML)
        {
            // Returns 0 for empty input, for a missing erase element or stroke-width attribute,
            // and for a value that is not an integer.
            int strokeWidth = 0;
            if (String.IsNullOrEmpty(annotationXML))
                return strokeWidth;

            System.Xml.XmlDocument annotDoc = new System.Xml.XmlDocument();
            // The driver text may have several top-level elements, such as a polyline next to an
            // erase. Wrapping it in a synthetic root lets it be parsed as one document. Malformed
            // text throws from the InnerXml assignment.
            annotDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");

            // SDOSD-3937 New IL17 boards send a tool change with the <polyline> AND <erase> root attributes.
            // We need to respect the erase statement for our ink stroke width
            System.Xml.XmlDocumentFragment docFragment = annotDoc.CreateDocumentFragment();
            docFragment.InnerXml = annotationXML;
            annotDoc.DocumentElement.AppendChild(docFragment);
            // Only a top-level erase element directly under the wrapper root is found here.
            System.Xml.XmlNode eraseNode = annotDoc.SelectSingleNode("/SMARTToolChange/erase");

            if (eraseNode != null)
            {
                System.Xml.XmlAttributeCollection myAttributes = eraseNode.Attributes;
                System.Xml.XmlAttribute attProp = (System.Xml.XmlAttribute)myAttributes.GetNamedItem("stroke-width");
                if (attProp != null)
                {
                    // A failed TryParse already sets the value to 0; the check below only makes
                    // that explicit.
                    if (!Int32.TryParse(attProp.Value, out strokeWidth))
                        strokeWidth = 0;
                }
            }
            return strokeWidth;
        }

        /// <summary>
        /// Checks only the start of the string, so leading whitespace or an XML declaration gives
        /// Undefined. The polyline check runs last and would win if both prefixes applied.
        /// </summary>
        public static ToolType GetToolTypeFromXMLAnnotation(string annotationXML)
        {
            ToolType toolType = ToolType.Undefined;
            if (String.IsNullOrEmpty(annotationXML))
                return toolType;

            // Eraser
            if (annotationXML.StartsWith("<erase"))
                toolType = ToolType.Eraser;

            // Pen & Finger - Note a mode parameter of "draw" is used through OS event pass-through
            // as well. We don't care about it as we set the mode.
            if (annotationXML.StartsWith("<polyline"))
                toolType = ToolType.Pen;

            return toolType;
        }

        /// <summary>
        /// Parses the "x,y x,y ..." points attribute into a list. Eraser input reads the erase
        /// element, and pen or tray input reads the polyline element. Any other tool type, or empty
        /// input, gives an empty list.
        /// </summary>
        public static List<Point> GetPointsFromXMLAnnotation(string annotationXML, ToolType toolType)
        {
            List<Point> points = new List<Point>();

            if (String.IsNullOrEmpty(annotationXML))
                return points;

            // Polyline = Pen/Tray, Erase = Eraser
            if (toolType != ToolType.Eraser && toolType != ToolType.Tray && toolType != ToolType.Pen)
                return points;

            System.Xml.XmlDocument annotDoc = new System.Xml.XmlDocument();
            annotDoc.LoadXml("<SMARTXMLAnnotation></SMARTXMLAnnotation>");

            // SDOSD-3937 New IL17 boards send a tool change with the <polyline> AND <erase> root attributes.
            System.Xml.XmlDocumentFragment docFragment = annotDoc.CreateDocumentFragment();
            docFragment.InnerXml = annotationXML;
            annotDoc.DocumentElement.AppendChild(docFragment);

            System.Xml.XmlNode xmlPoints = (toolType != ToolType.Eraser) ?
                annotDoc.SelectSingleNode("/SMARTXMLAnnotation/polyline") :
                annotDoc.SelectSingleNode("/SMARTXMLAnnotation/erase");

            if (xmlPoints != null)
            {
                System.Xml.XmlAttributeCollection myAttributes = xmlPoints.Attributes;
                System.Xml.XmlAttribute attProp = (System.Xml.XmlAttribute)myAttributes.GetNamedItem("points");
                if (attProp != null)
                {
                    int nProcessed = 0;
                    int nSpace = 0;

                    // Adding a trailing space means the last pair also ends in a separator, so
                    // "1,2 3,4" gives the pairs "1,2" and "3,4". The loop ends once no more spaces
                    // are found after the last pair.
                    String pt = attProp.Value.Trim();
                    pt += " ";

                    // HACK: Some boards don't send the regex valid string "<x>,<y> " - No space at the end. Check for this.
                    while (nSpace != -1)
                    {
                        nSpace = pt.IndexOf(' ', nProcessed);
                        if (nSpace != -1)
                        {
                            // Runs of spaces produce empty tokens, which have no comma and are
                            // skipped.
                            string pointValue = pt.Substring(nProcessed, nSpace - nProcessed);
                            int nComma = pointValue.IndexOf(",", 0);
                            if (nComma != -1)
                            {
                                string X = pointValue.Substring(0, nComma);
                                string Y = pointValue.Substring(nComma + 1);

                                // Coordinates are parsed with the invariant culture so that "1.5"
                                // is read the same whatever the user's locale. A non-numeric value
                                // throws FormatException.
                                Point p = new Point(System.Convert.ToDouble(X, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                                    System.Convert.ToDouble(Y, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                                points.Add(p);
                            }
                            // The search for the next point starts just after the separator that
                            // was found.
                            nProcessed = nSpace + 1;  // Goto the next point location
                        }
                    }
                }
            }

            return points;
        }

        public static bool IsBridgitRunning()
        {
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("Bridgit");
            return (p.Length > 0);
        }

        public static bool ConvertPointFromScreenToClient(IntPtr hWnd, ref System.Windows.Point pt)
        {
            // ToInt32 throws OverflowException for a handle that does not fit in 32 bits, which
            // can happen in a 64-bit process.
            if (hWnd.ToInt32() == 0)
                return false;

            // The point is truncated to whole pixels before conversion. The result is then divided
            // by the DPI factors, so with a scale of 1.5 a client x of 300 becomes 200.
            System.Drawing.Point point = new System.Drawing.Point((int)pt.X, (int)pt.Y);
            bool b = NativeInteropMethods.ScreenToClient(hWnd, ref point);
            if (b)
            {
                // The point is left unchanged when ScreenToClient fails.
                pt.X = point.X / DPIUtils.DPIX;
                pt.Y = point.Y / DPIUtils.DPIY;
            }

            return b;
        }
            
        public static string GetWindowTitle(System.IntPtr hWnd)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(512);

            // The buffer caps titles at 512 characters, including the terminator, so longer titles
            // come back truncated.
            NativeInteropMethods.GetWindowText(hWnd, sb, 512);
            return sb.ToString();
        }
     }

    public enum BoardChangedStatus
    {
        UnChanged = 0,
        BoardCountChanged = 1,
        BoardOrientChanged = 2,
        TouchRecognitionChanged = 3,
        CalligraphicInkChanged = 4,
    }

    public enum SBSDKWindowGestureProperties
    {
        /// <summary>
        /// These values are raw flag values and must match the SDK's own numbers. They are not
        /// sequential.
        /// </summary>
        Default                = 0x00,
        SendThroughOS        = 0x02,
        SendNone            = 0x04,
        OSSpecificDefault    = 0x05
    }

    public enum SBSDKWindowContactProperties
    {
        Default = 0,
        MouseNever = 2,
        MouseAlways = 3
    }

    /// <summary>
    /// Event handler for Board Number change notification. 
    /// </summary>
    public delegate void BoardNumberChangeHandler();
    /// <summary>
    /// Event handler for Board Model Changed notification.
    /// </summary>
    public delegate void BoardStatusChangeHandler();

    /// <summary>
    /// Event handler for XML Annotation event generation from the board drivers.
    /// </summary>
    /// <param name="xmlAnnotation">string - xml annotation info.</param>
    public delegate void XMLAnnotationHandler(string xmlAnnotation, INativeInterop interop = null);

    /// <summary>
    /// Event handler for a tool change.
    /// </summary>
    /// <param name="boardNum">int indicating board number</param>
    /// <param name="pointerId">The pointer id assigned to this tool.</param>
    /// <param name="tool">SMARTInkBase::ToolType indicating tool</param>
    /// <param name="xmlTool">string containing xml describing tool</param>
    public delegate void ToolChangeHandler(int boardNum, int pointerId, ToolType tool, string xmlTool);

    /// <summary>
    /// The params array lets callers list any number of input types. An empty array means the tool
    /// is assigned to no input type.
    /// </summary>
    public delegate void ToolChangeEventHandler(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes);

    public delegate void DViTMultiPointerModeHandler(int boardNum, bool isOn);

    public delegate void CalligraphicInkChangeHandler(bool isCalligraphic);

    /// <summary>
    /// Event handler for window close event. 
    /// </summary>
    public delegate void WindowUnregisteredHandler(int hWnd);

    /// <summary>
    /// Raised on the main thread by way of MainThreadInvoker.
    /// </summary>
    public delegate void PenUpStateChangedForBoard(int boardId, bool bPenUp);

    internal delegate void ContactHandler(int hWnd, int contactId, SBSDKComWrapperLib._SBCSDK_CONTACT_STATE state, Point p);
}
