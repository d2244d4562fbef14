using System;
using System.Xml;

namespace SMARTInkBase
{
    /// <summary>
    /// A tool as the driver describes it in its tool XML.
    /// </summary>
    public class InkTool
    {
        private static readonly InkTool _selectionTool = CreateSelectionTool();

        public InkTool()
        {
            CreationTimestamp = DateTime.Now;
        }

        /// <summary>
        /// The shared selection tool.
        /// </summary>
        public static InkTool SelectionTool
        {
            get
            {
                return _selectionTool;
            }
        }

        public ToolType ToolType { get; set; }

        /// <summary>
        /// The input mode (pen, finger, eraser or mouse) from the tool meta, else from the input
        /// type meta; null where neither has one.
        /// </summary>
        public string Mode { get; private set; }

        /// <summary>
        /// The time the tool was made.
        /// </summary>
        public DateTime CreationTimestamp { get; set; }

        public void SetSelectionTool()
        {
            ToolType = ToolType.Selection;
        }

        /// <summary>
        /// Reads a tool from its XML. A type that is missing or unknown gives Undefined.
        /// </summary>
        public static InkTool FromXML(string xmlTool)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlTool);

            InkTool tool = new InkTool();
            ToolType toolType;
            if (Enum.TryParse(doc.DocumentElement.GetAttribute("type"), true, out toolType)
                && Enum.IsDefined(typeof(ToolType), toolType))
                tool.ToolType = toolType;

            tool.Mode = ToolManagerHelper.GetToolMetaDataMode(xmlTool);
            if (String.IsNullOrEmpty(tool.Mode))
                tool.Mode = ToolManagerHelper.GetMetaInputType(xmlTool);
            return tool;
        }

        private static InkTool CreateSelectionTool()
        {
            InkTool tool = new InkTool();
            tool.SetSelectionTool();
            return tool;
        }
    }
}
