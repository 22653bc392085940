/*
 * A Thickness subtype whose constructors pass straight through, taking sides in the order left,
 * top, right, bottom.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class Margin : Thickness
	{
		public Margin(double value) : base(value)
		{
		}

		public Margin(double left, double top, double right, double bottom) : base(left, top, right, bottom)
		{
		}
	}
}
