/*
 * Checklist control that makes its own SMRUiFilterListViewModel its DataContext, which the filter
 * dialog later fills; the select-all checkbox pushes its state onto every filter.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiFilterList.xaml
    /// </summary>
    public partial class SMRUiFilterList : UserControl
    {
        public SMRUiFilterList()
        {
            InitializeComponent();
            DataContext = new SMRUiFilterListViewModel(this);
        }

        void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SMRUiFilterListViewModel).SetCheck((sender as CheckBox).IsChecked.Value);
        }
    }
}
