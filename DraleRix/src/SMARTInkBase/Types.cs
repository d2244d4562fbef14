namespace SMARTInkBase
{
    /// <summary>
    /// The kind of tool. ToolManager.HasNonCursorToolUp counts the types declared before
    /// Selection, less Tray, as ink tools, so the order matters.
    /// </summary>
    public enum ToolType
    {
        Undefined,
        Pen,
        Eraser,
        Tray,
        Selection
    }

    /// <summary>
    /// The input that a tool is assigned to.
    /// </summary>
    public enum InputType
    {
        Pen,
        Finger,
        Mouse,
        Eraser
    }

    /// <summary>
    /// The colours of the pen tray.
    /// </summary>
    public enum PenColor
    {
        Black,
        Red,
        Green,
        Blue
    }

    /// <summary>
    /// Board models that the program tells apart.
    /// </summary>
    public enum BoardModels
    {
        SB_MODEL_OTHER,
        SB_MODEL_ED_IFP
    }

    /// <summary>
    /// Native interop passed along with an XML annotation.
    /// </summary>
    public interface INativeInterop
    {
    }
}
