/*
 * Code-behind that creates its own ScanStatusViewModel and forwards clicks and updates to it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public partial class ScanStatus : UserControl
    {
        public ScanStatus()
        {
            InitializeComponent();
            this.DataContext = new ScanStatusViewModel();
        }

        /// <summary>
        /// The clicked TextBlock's Tag must hold the ScanStatusError to report on; any other Tag
        /// makes the cast throw.
        /// </summary>
        private void ReportClick_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as ScanStatusViewModel).DisplayScanReport((ScanStatusError)(sender as TextBlock).Tag);
        }

        public void Update(Window window = null)
        {
            (this.DataContext as ScanStatusViewModel).Update(window);
        }
    }
}
