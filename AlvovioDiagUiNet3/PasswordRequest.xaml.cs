/*
 * Password prompt window that creates its view model when constructed and exposes it through the
 * ViewModel property. OK sets a true dialog result and closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for PasswordRequest.xaml
    /// </summary>
    public partial class PasswordRequest : Window
    {
        public PasswordRequest()
        {
            InitializeComponent();

            new PasswordRequestViewModel(this);
        }

        internal PasswordRequestViewModel ViewModel
        {
            // Returns null if DataContext holds anything other than a PasswordRequestViewModel.
            get { return this.DataContext as PasswordRequestViewModel; }
        }

        void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
