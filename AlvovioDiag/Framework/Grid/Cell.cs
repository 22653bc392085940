/*
 * A base grid cell that holds only vertical and horizontal alignment, and both start as Stretch,
 * the first member of each enum.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class Cell
	{
		public enum VerticalAlignmentType
		{
			Stretch,
			Bottom,
			Center,
			Top
		}
		public VerticalAlignmentType VerticalAlignment
		{
			get;
			set;
		}
		public enum HorizontalAlignmentType
		{
			Stretch,
			Left,
			Center,
			Right
		}
		public HorizontalAlignmentType HorizontalAlignment
		{
			get;
			set;
		}
	}
}
