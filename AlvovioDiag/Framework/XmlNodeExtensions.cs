using System.Xml;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Attribute lookups on XML nodes
    /// </summary>
    public static class XmlNodeExtensions
    {
        /// <summary>
        /// The value of the named attribute, or defaultValue when the node has no such attribute.
        /// An attribute that is present but empty gives the empty string.
        /// </summary>
        public static string GetAttributeValue(this XmlNode node, string name, string defaultValue)
        {
            XmlAttribute attribute = (node.Attributes != null) ? node.Attributes[name] : null;
            return (attribute != null) ? attribute.Value : defaultValue;
        }
    }
}
