/*
 * Code-behind for the load-point settings control: each button and the list selection change
 * forward to the LPASettingsViewModel held in DataContext, which must be of that type before any
 * event fires.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for LPASettings.xaml
    /// </summary>
    public partial class LPASettings : UserControl
    {
        public LPASettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Button_Click adds a file entry and Button_Click_1 adds a directory entry; both open a
        /// dialog through the view model.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LPASettingsViewModel).AddFile();
        }

        void Button_Click_1(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LPASettingsViewModel).AddDirectory();
        }

        void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LPASettingsViewModel).OnClickedOk();
        }

        void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LPASettingsViewModel).OnClickedCancel();
        }

        void Button_Click_Remove(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LPASettingsViewModel).RemoveSelected();
        }

        /// <summary>
        /// Lets the view model recompute whether the remove button is enabled.
        /// </summary>
        void AdditionalListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (this.DataContext as LPASettingsViewModel).AdditionalListBox_SelectionChanged();
        }
    }
}
