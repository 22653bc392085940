/*
 * A cell holding text and a wrap mode. Only the parameterless constructor sets Wrap; the text
 * constructor leaves the mode at NoWrap, the enum's first value.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class TextCell : ShGridCell
	{
		public enum WrapType
		{
			NoWrap,
			Wrap,
			WrapWithOverflow
		}

		public WrapType TextWrapping
		{
			get;
			set;
		}

		public ShText ShText
		{
			get;
			set;
		}

		public double Thickness
		{
			get;
			set;
		}

		public TextCell()
		{
			TextWrapping = WrapType.Wrap;
		}

		public TextCell(string text)
		{
			ShText = new ShText(text);
		}
	}
}
