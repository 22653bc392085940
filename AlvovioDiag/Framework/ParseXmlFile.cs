/*
 * Routes each child of an XML node to a method of the runtime object that has the child's element
 * name. The method is called with no argument, the node's text or the node itself, depending on
 * whether it has parameters and on the name of its first parameter ("value" or "node"). Children
 * with no matching method are skipped without error.
 */
using System.Reflection;
using System.Xml;

namespace Alvovio.Diag.Framework
{
    public class ParseXmlFile
    {
		public void ParseXmlNodes(XmlNode node)
		{
			for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
			{
				ParseXmlNode(child);
			}
		}

        public void ParseXmlNode(XmlNode node)
        {
            object[] InvokeParameter = null;
            // The lookup is case-sensitive and covers only non-public instance methods, so a
            // public method with the element's name is never called.
            MethodInfo Method = GetType().GetMethod(node.Name, BindingFlags.Instance | BindingFlags.NonPublic);

            if (Method != null)
            {
                // parameter can either be XmlNode or string value, see below:
                ParameterInfo[] paramInfo = Method.GetParameters();

                if (paramInfo.Length == 0)
                {
                    InvokeParameter = null;
                }
                else if (paramInfo[0].Name.CompareTo("value") == 0)
                {
                    InvokeParameter = new object[] { NodeValue(node) };
                }
                else if (paramInfo[0].Name.CompareTo("node") == 0) // param name is "node"
                {
                    string paramType = paramInfo[0].Member.Name;
                    InvokeParameter = new object[] { node };
                }

                Method.Invoke(this, InvokeParameter);
            }
        }

        public string NodeValue(XmlNode node)
        {
            return XmlNodeLib.XmlNodeValue(node);
        }
    }
}
