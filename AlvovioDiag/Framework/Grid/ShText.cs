/*
 * Text with font, width, padding and margin. Every new instance has a margin of 2, while font,
 * width and padding start null.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class ShText
	{
		public ShFont ShFont
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}

		public ShSize Width
		{
			get;
			set;
		}

		public Thickness Padding
		{
			get;
			set;
		}

		public Thickness Margin
		{
			get;
			set;
		}

		public ShText()
		{
			Margin = new Thickness(2);
		}

		public ShText(string text) : this()
		{
			Text = text;
		}
	}
}
