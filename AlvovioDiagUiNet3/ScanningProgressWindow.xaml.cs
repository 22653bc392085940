/*
 * Scan progress window whose button cancels the scan and which refuses to close until ScanFinished
 * is set.
 */
using Alvovio.Diag.Framework;
using System.Windows;
using System.ComponentModel;

namespace Alvovio.Diag.Ui.Net3
{
    public partial class Scanning : Window
    {
        public Scanning()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ScanningViewModel).CancelScan();
        }

        public bool ScanFinished { get; set; }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!this.ScanFinished)
            {
                (DataContext as ScanningViewModel).CancelScan(true);
                // After a cancel request the close is blocked unless CancelScan or CloseWindow has
                // marked the scan finished.
                e.Cancel = !ScanFinished;
            }
        }
    }
}
