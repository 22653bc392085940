/*
 * Builds XmlDocument or XPathDocument objects from XML text, with no resolver for external
 * resources. If the first 80 characters mention utf-8 in any letter case, the text is encoded as
 * UTF-8 bytes and read from a stream, so the bytes match the declared encoding. Otherwise the
 * document is parsed straight from the string.
 */
using System.Text;
using System.Xml;
using System.Xml.XPath;

using System.IO;

namespace Alvovio.Diag.Framework
{
	public class XmlDoc
	{
		public static XmlDocument CreateXmlDocument(string xml)
		{
			XmlDocument doc;

			doc = new XmlDocument();
			doc.XmlResolver = null;

			if (IsUtf8(xml) == true)
			{
				doc.Load(CreateMemoryStream(xml)); // file is unicoded !!!
			}
			else
			{
				doc.LoadXml(xml);
			}

			return doc;
		}

		public static XPathDocument CreateXPathDocument(string xml)
		{
			XPathDocument doc;
			StringReader str;
			XmlReaderSettings settings = new XmlReaderSettings();

			// DTDs are parsed, but with no resolver no external entity or DTD file is fetched.
			settings.DtdProcessing = DtdProcessing.Parse;
			settings.XmlResolver = null;

			if (IsUtf8(xml) == false)
			{
				str = new StringReader(xml);
				doc = new XPathDocument(XmlReader.Create(str, settings));
			}
			else
			{
				MemoryStream ms;

				ms = CreateMemoryStream(xml);
				doc = new XPathDocument(XmlReader.Create(ms, settings));
			}
			return doc;
		}

		private static bool IsUtf8(string xml)
		{
			if (string.IsNullOrEmpty(xml)) return false;

			// Only the start of the text is searched, where an XML declaration would be; a
			// 30-character string is searched whole.
			int len = xml.Length < 80 ? xml.Length : 80;

			string test = xml.Substring(0, len).ToLower();

			return test.Contains("utf-8");
		}

		private static MemoryStream CreateMemoryStream(string xml)
		{
			byte[] contents;
			MemoryStream mstream;

			contents = Encoding.UTF8.GetBytes(xml);
			mstream = new MemoryStream(contents);
			mstream.Flush();
			mstream.Position = 0;

			return mstream;
		}
	}
}
