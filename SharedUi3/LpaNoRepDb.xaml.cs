/*
 * Code-behind for the load point analysis summary control; its view model is created only when
 * markup sets IsCreatedByXaml.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    public partial class LpaNoRepDb : UserControl
    {
        private bool _IsCreatedByXaml;
        public bool IsCreatedByXaml
        {
            set
            {
                // Only the first assignment of true creates a view model and makes it the
                // DataContext; later assignments, and assignments of false, are ignored.
                if (value == true && IsCreatedByXaml == false)
                {
                    _IsCreatedByXaml = value;
                    this.DataContext = new LpaNoRepDbViewModel(this);
                }
            }
            get { return _IsCreatedByXaml; }
        }
        public LpaNoRepDb()
        {
            InitializeComponent();
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LpaNoRepDbViewModel).Close();
        }
    }
}
