using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework.Grid
{
	/// <summary>
	/// A grid row holding any mix of cell types. It starts with an empty cell list.
	/// </summary>
	public class Row
	{
		public List<Cell> Cells
		{
			get;
			set;
		}

		public ShSize Height
		{
			get;
			set;
		}

		public Row()
		{
			Cells = new List<Cell>();
		}
	}
}
