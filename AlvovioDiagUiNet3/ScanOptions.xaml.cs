/*
 * Scan options window whose button only closes it; saving happens in the Closing handler, so every
 * way of closing, including the title bar, saves the settings.
 */
using Alvovio.Diag.Framework;
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for ScanOptions.xaml
    /// </summary>
    public partial class ScanOptions : Window
    {
        public ScanOptions()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            (this.DataContext as ScanOptionsViewModel).ContinueButClicked();
        }
    }
}
