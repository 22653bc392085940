/*
 * A Header subtype that adds nothing; its constructors pass their arguments straight to Header.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class StatusHeader : Header
	{
		public StatusHeader() : base()
		{
		}

		public StatusHeader(string text) : base(text)
		{
		}

		public StatusHeader(string text, ShFont shFont) : base(text, shFont)
		{
		}
	}
}
