using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework.Grid
{
	/// <summary>
	/// A grid row holding any mix of cell types. It starts with an empty cell list. XmlInclude lets
	/// XmlSerializer handle the cell subclasses inside the List&lt;Cell&gt;.
	/// </summary>
	[XmlInclude(typeof(TextCell))]
	[XmlInclude(typeof(StatusCell))]
	[XmlInclude(typeof(ExpanderCell))]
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
