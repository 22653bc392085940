/*
 * A cell with one IsDisplayed flag, which is false unless the constructor is given true.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class ExpanderCell : Cell
	{
		public bool IsDisplayed
		{
			get;
			set;
		}

		public ExpanderCell()
		{
			this.IsDisplayed = false;
		}

		public ExpanderCell(bool isDisplayed)
		{
			this.IsDisplayed = isDisplayed;
		}
	}
}
