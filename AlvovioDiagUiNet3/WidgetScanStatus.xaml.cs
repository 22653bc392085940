/*
 * Scan status widget control: it creates its view model over itself, and both Update and the
 * report click forward to that view model through DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    //------------------------------------------------------------------
    // What: Home Widget: Scan Status.
    // Note: This UserControl is displayed inside MainWindow.xaml
    //
    public partial class WidgetScanStatus : UserControl
    {
        public WidgetScanStatus()
        {
            InitializeComponent();
            new WidgetScanStatusViewModel(this);
        }

        public void Update() 
        {
            (this.DataContext as WidgetScanStatusViewModel).Update();
        }

        /// <summary>
        /// Expects the clicked TextBlock's Tag to be the ScanStatusError for that line.
        /// </summary>
        private void ReportClick_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (this.DataContext as WidgetScanStatusViewModel).DisplayScanReport((ScanStatusError)(sender as TextBlock).Tag);
        }
    }
}
