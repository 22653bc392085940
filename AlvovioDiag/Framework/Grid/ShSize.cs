/*
 * A size given as Auto, Fixed or Star plus a number; with no arguments it is Auto with size 0.
 */
namespace Alvovio.Diag.Framework.Grid
{
	public class ShSize
	{
		public enum SizeIs
		{
			Auto,
			Fixed,
			Star
		}
		public int Size
		{
			get;
			set;
		}

		public SizeIs SizeType
		{
			get;
			set;
		}

		public ShSize()
		{
		}

		public ShSize(SizeIs type)
		{
			SizeType = type;
		}

		public ShSize(SizeIs type, int size) : this(type)
		{
			Size = size;
		}
	}
}
