/*
 * Filter dialog window whose filter button sets DialogResult to true and closes, which callers
 * test before rebuilding their lists.
 */
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiFilter.xaml
    /// </summary>
    public partial class SMRUiFilter : Window
    {
        public SMRUiFilter()
        {
            InitializeComponent();
        }

        private void FilterClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
