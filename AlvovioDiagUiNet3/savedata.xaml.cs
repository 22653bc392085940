/*
 * Code-behind for the save-data wizard page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
	public partial class SaveData : UserControl
	{
		public SaveData()
		{
			InitializeComponent();
		}
	}
}
