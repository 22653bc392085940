/*
 * Code-behind for the product selection page, whose grid raises Windows Forms DataGridView events.
 * Each handler passes its event on to the SelectProductViewModel set as the DataContext, and the
 * cast throws if another object is there.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
	public partial class SelectProduct : UserControl
	{
		public SelectProduct()
		{
			InitializeComponent();
		}

		void DgvDisplay_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
		{
			((SelectProductViewModel)DataContext).EditingControlShowing(sender, e);
		}

		void DgvDisplay_CellToolTipTextNeeded(object sender, System.Windows.Forms.DataGridViewCellToolTipTextNeededEventArgs e)
		{
			((SelectProductViewModel)DataContext).CellToolTipTextNeeded(e);
		}

		void DgvDisplay_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			((SelectProductViewModel)DataContext).CellContentClick(sender, e);
		}
	}
}
