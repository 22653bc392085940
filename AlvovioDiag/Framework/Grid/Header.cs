/*
 * Header text starts with a new bold font, and a font passed in replaces that bold one, so the
 * passed font's own weight stands.
 */
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework.Grid
{
    [XmlInclude(typeof(StatusHeader))]
    [XmlInclude(typeof(ExpanderHeader))]
	public class Header : ShText
	{
		public Header()
		{
			ShFont = new ShFont();
		}

		public Header(string text) : this()
		{
			Text = text;
			ShFont.IsBold = true;
		}

		public Header(string text, ShFont shFont) : this(text)
		{
			ShFont = shFont;
		}
	}
}
