/*
 * Code-behind for the scanning window: its button tells the data-context view model the scan is
 * canceled, then closes the window.
 */
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public partial class SMRUiScanning : Window
    {
        public SMRUiScanning()
        {
            this.InitializeComponent();
        }

        #region button click handlers

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ISMRUiScanningVM).CancelButtonClicked();
            this.Close();
        }

        #endregion button click handlers
    }
}
