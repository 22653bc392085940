/*
 * Hosts the product list. It creates its ProductsViewModel, passing itself so the view model can
 * drive the expander, and publishes that view model as AppUi3.ProductsViewUi so report tabs can
 * read the selection. Checkbox clicks and the Clear control forward to SendUpdate and
 * ClearClicked.
 */
using System.Windows;
using System.Windows.Controls;
namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for Products.xaml
    /// </summary>
    public partial class Products : UserControl
    {
        public Products()
        {
            InitializeComponent();
            // Without a current app no view model is made, and the click handlers would then have
            // no DataContext to call.
            if (null != AppUi.Current)
            {
                DataContext = new ProductsViewModel(this);
                (AppUi.Current as AppUi3).ProductsViewUi = DataContext as ProductsViewModel;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ProductsViewModel).SendUpdate();
        }

        private void Clear_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as ProductsViewModel).ClearClicked();
        }
    }
}
