/*
 * Code-behind for a dialog whose OK button sets a true dialog result before closing, and whose
 * Browse button hands the work to the AddFileViewModel in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for AddFile.xaml
    /// </summary>
    public partial class AddFile : Window
    {
        public AddFile()
        {
            InitializeComponent();
        }

        private void Button_OK(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Button_Close(sender, e);
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// DataContext must hold an AddFileViewModel; the view does not build one itself.
        /// </summary>
        private void Button_Browse(object sender, RoutedEventArgs e)
        {
            (this.DataContext as AddFileViewModel).Browse();
        }
    }
}
