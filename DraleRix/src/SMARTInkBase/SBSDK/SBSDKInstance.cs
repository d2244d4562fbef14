using System.Xml.Linq;
using DraleRix;
using SBSDKDriver;

namespace SMARTInkBase.SBSDK
{
    /// <summary>
    /// The program's connection to the whiteboard driver's SDK.
    /// </summary>
    public class SBSDKInstance
    {
        private Driver _driver;

        /// <summary>
        /// Raised for each tool change that the driver reports.
        /// </summary>
        public event ToolChangeHandler ToolChange;

        public SBSDKInstance(Driver driver)
        {
            _driver = driver;
            _driver.XmlToolChange += driver_XmlToolChange;
        }

        private void driver_XmlToolChange(int boardNum, int pointerId, string xmlTool)
        {
            if (ToolChange != null)
                ToolChange(boardNum, pointerId, InkTool.FromXML(xmlTool).ToolType, xmlTool);
        }

        /// <summary>
        /// The board a pointer id came from, 0 where the driver does not know it.
        /// </summary>
        public int GetBoardIdFromPointerId(int pointerId)
        {
            return _driver.GetBoardIdFromPointerId(pointerId);
        }

        /// <summary>
        /// Hands the driver a tool set from software, for the given input type.
        /// </summary>
        public void SetSBSDKTool(InputType inputType, ToolType tool, int width, PenColor color, bool isHighlighter)
        {
            XElement xmlTool = new XElement("tool",
                new XAttribute("type", tool.ToString().ToLower()),
                new XAttribute("color", color.ToString().ToLower()),
                new XAttribute("width", width),
                new XAttribute("highlighter", isHighlighter),
                new XElement("meta",
                    new XElement("mode", inputType.ToString().ToLower()),
                    new XElement("source", "software")));
            _driver.SetTool(xmlTool.ToString(SaveOptions.DisableFormatting));
        }
    }
}
