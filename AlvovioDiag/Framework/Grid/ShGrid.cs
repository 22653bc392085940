/*
 * Top-level grid model with headers, rows, header height and margin. A new grid shows grid lines,
 * hides headers, starts with empty lists and a margin of 2 on every side, and has a null
 * HeaderHeight.
 */
using System.Collections.Generic;

namespace Alvovio.Diag.Framework.Grid
{
	public class ShGrid
	{
		public bool ShowGridLines
		{
			get;
			set;
		}

		public bool ShowHeaders
		{
			get;
			set;
		}

		public List<Header> Headers
		{
			get;
			set;
		}

		public ShSize HeaderHeight
		{
			get;
			set;
		}

		public List<Row> Rows
		{
			get;
			set;
		}

		public Thickness Margin
		{
			get;
			set;
		}

		public ShGrid()
		{
			ShowGridLines = true;
			Headers = new List<Header>();
			Rows = new List<Row>();
			Margin = new Thickness(2);
		}
	}
}
