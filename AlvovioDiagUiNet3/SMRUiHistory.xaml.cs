/*
 * Code-behind for the restore-history list: Restore opens the selected restore file and Exit
 * returns to the home view, both through the SMRUiHistoryViewModel in DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiHistory.xaml
    /// </summary>
    public partial class SMRUiHistory : UserControl
    {
        public SMRUiHistory()
        {
            InitializeComponent();
        }

        void Restore_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SMRUiHistoryViewModel).Open();
        }

        void Exit_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SMRUiHistoryViewModel).Close();
        }
    }
}
