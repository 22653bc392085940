namespace Alvovio.Diag.Framework.Grid
{
	/// <summary>
	/// A cell whose nested ShGrid is drawn as a further table inside its own column.
	/// </summary>
	public class ShGridCell : Cell
	{
		/*A ShGrid within a ShGridCell shows up as another table in the column its in.  It may be directly beneath
		  a a textcell in the same column or another ShGrid cell containing another ShGrid within the same column.*/
		public ShGrid ShGrid
		{
			get;
			set;
		}
	}
}
