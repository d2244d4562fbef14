using System.Xml;

namespace SMARTInkBase
{
    /// <summary>
    /// Reads the meta data of the driver's tool XML. Each method gives the text of its element,
    /// or null where the element is not there.
    /// </summary>
    public static class ToolManagerHelper
    {
        /// <summary>
        /// The mode of the tool meta: pen, finger, eraser or mouse.
        /// </summary>
        public static string GetToolMetaDataMode(string xmlTool)
        {
            return GetElementText(xmlTool, "/tool/meta/mode");
        }

        /// <summary>
        /// The source of the tool meta, such as software or "tool contact".
        /// </summary>
        public static string GetToolMetaDataSource(string xmlTool)
        {
            return GetElementText(xmlTool, "/tool/meta/source");
        }

        /// <summary>
        /// The mode of the input type meta, where some drivers put it.
        /// </summary>
        public static string GetMetaInputType(string xmlTool)
        {
            return GetElementText(xmlTool, "/tool/inputtype/mode");
        }

        /// <summary>
        /// The source of the device meta; legacy tool changes have none.
        /// </summary>
        public static string GetMetaSource(string xmlTool)
        {
            return GetElementText(xmlTool, "/tool/device/source");
        }

        private static string GetElementText(string xmlTool, string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlTool);
            XmlNode node = doc.SelectSingleNode(path);
            return (node == null) ? null : node.InnerText;
        }
    }
}
