/*
 * Holds a font as three style flags, a size and a family, and converts between those flags and a
 * System.Drawing FontStyle in both directions.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework.Grid
{
	public class ShFont
	{
		public bool IsBold
		{
			get;
			set;
		}

		public bool IsItalic
		{
			get;
			set;
		}

		public bool IsUnderlined
		{
			get;
			set;
		}

		/// <summary>
		/// Sets one bit per flag, so bold plus underlined gives Bold | Underline, and no flags
		/// gives Regular; having no setter, it is left out of XML.
		/// </summary>
		public FontStyle FontStyle
		{
			get
			{
				FontStyle fs = FontStyle.Regular;
				if(IsBold)
				{
					fs |= FontStyle.Bold;
				}
				if(IsItalic)
				{
					fs |= FontStyle.Italic;
				}
				if(IsUnderlined)
				{
					fs |= FontStyle.Underline;
				}
				return fs;
			}
		}

		/// <summary>
		/// Ignored by XmlSerializer, so the family is lost on a save and load round trip.
		/// </summary>
		[XmlIgnore]
		public FontFamily FontFamily
		{
			get;
			set;
		}

		public int Size
		{
			get;
			set;
		}

		public ShFont()
		{
		}

		/// <summary>
		/// Only Bold, Italic and Underline are read from the given style; any other bit, such as
		/// Strikeout, is dropped.
		/// </summary>
		public ShFont(FontStyle fontStyle)
		{
			IsBold = ((fontStyle & FontStyle.Bold) == FontStyle.Bold);
			IsItalic = ((fontStyle & FontStyle.Italic) == FontStyle.Italic);
			IsUnderlined = ((fontStyle & FontStyle.Underline) == FontStyle.Underline);
		}

		public ShFont(int size)
		{
			Size = size;
		}

		public ShFont(FontStyle fontStyle, int size) : this(fontStyle)
		{
			Size = size;
		}
	}
}
