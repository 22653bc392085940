/*
 * A Header subtype that adds nothing; each constructor passes its arguments straight to Header.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class ExpanderHeader : Header
	{
		public ExpanderHeader() : base()
		{
		}

		public ExpanderHeader(string text) : base(text)
		{
		}

		public ExpanderHeader(string text, ShFont shFont) : base(text, shFont)
		{
		}
	}
}
