/*
 * Reads text out of XML: the value of a single node, and one attribute of the first element that
 * an XPath expression selects in an XML string.
 */
using System.Xml;
using System.Xml.XPath;
using System.IO;

namespace Alvovio.Diag.Framework
{
    public class XmlNodeLib
    {
        public static string XmlNodeValue(XmlNode node)
        {
            string str = node.Value; // node.value only works for Attributes generate actual value; for element value, need 

            if (node.NodeType == XmlNodeType.Element)
            {
                // Elements have no Value, so the text of all their descendants is joined; for
                // example, <a>x<b>y</b></a> gives "xy".
                str = node.InnerText;
            }

            return str;
        }

        public static string GetAttribute(string xml, string elementPath, string attributeName)
        {
            string AttrStr = string.Empty;

            StringReader stringReader = new StringReader(xml);
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            XPathDocument xpathDocument = new XPathDocument(XmlReader.Create(stringReader, settings));
            XPathNavigator xpathNavigator = xpathDocument.CreateNavigator();

            XPathNodeIterator iter = xpathNavigator.Select(elementPath);

            // Get the value of the attribute
            iter.MoveNext();
            // Only the first selected node is read. With an empty namespace argument, only
            // attributes with no namespace match, and a missing attribute gives an empty string.
            AttrStr = iter.Current.GetAttribute(attributeName, string.Empty);

            return AttrStr;
        }
    }
}
