/*
 * Code-behind for the settings view. The OK click is forwarded to SPESettingsViewModel, which must
 * be its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    public partial class SPESettings : UserControl
    {
        public SPESettings()
        {
            InitializeComponent();
        }

        private void Button_ClickOk(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SPESettingsViewModel).ClickOk();
        }
    }
}
