/*
 * Code-behind for the main view, forwarding Exit clicks to the SMRUiMainViewModel in DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiMain.xaml
    /// </summary>
    public partial class SMRUiMain : UserControl
    {
        public SMRUiMain()
        {
            InitializeComponent();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SMRUiMainViewModel).Exit();
        }
    }
}
