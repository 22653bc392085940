/*
 * Code-behind for the quick scan widget: it creates a WidgetQuickScanViewModel over itself. Each
 * UI handler forwards to that view model through DataContext, relying on DataContext being that
 * type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for WidgetQuickScan.xaml
    /// </summary>
    public partial class WidgetQuickScan : UserControl
    {
        public WidgetQuickScan()
        {
            InitializeComponent();
            new WidgetQuickScanViewModel(this);
        }
        
        private void Button_ClickScanSelected(object sender, RoutedEventArgs e)
        {
            (this.DataContext as WidgetQuickScanViewModel).ScanButtonClicked();
        }

        /// <summary>
        /// The checkbox Tag must carry the UiProductScan it represents.
        /// </summary>
        private void CheckBox_CheckedChange(object sender, RoutedEventArgs e)
        {
            (this.DataContext as WidgetQuickScanViewModel).ProductScanCheckBoxChange((sender as CheckBox).Tag as UiProductScan);
        }

        private void DetailScan_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as WidgetQuickScanViewModel).DetailScanButtonClicked();
        }

        /// <summary>
        /// The clicked TextBlock's Tag holds the ScanStatusError built for that status line.
        /// </summary>
        private void ReportClick_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as WidgetQuickScanViewModel).DisplayScanReport((ScanStatusError)(sender as TextBlock).Tag);
        }
    }
}
