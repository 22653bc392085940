/*
 * Code-behind for the debug wizard page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
	public partial class Debug : UserControl
	{
		public Debug()
		{
			InitializeComponent();
		}
	}
}
