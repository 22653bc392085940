/*
 * Four side widths as doubles. The one-value constructor sets all sides alike, and the four-value
 * one takes left, top, right, bottom, so Thickness(1, 2, 3, 4) gives Top 2 and Right 3.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class Thickness
	{
		public double Left
		{
			get;
			set;
		}

		public double Right
		{
			get;
			set;
		}

		public double Top
		{
			get;
			set;
		}

		public double Bottom
		{
			get;
			set;
		}

		public Thickness()
		{
		}

		public Thickness(double value)
		{
			Left = value;
			Right = value;
			Top = value;
			Bottom = value;
		}

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}
	}
}
