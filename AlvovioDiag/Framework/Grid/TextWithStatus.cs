/*
 * A text cell that also carries a StatusCell given at construction.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class TextWithStatus : TextCell
	{
		public StatusCell Status
		{
			get;
			set;
		}

		public TextWithStatus(StatusCell status, string text) : base(text)
		{
			Status = status;
		}
	}
}
