using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The products pane: its view model puts in a group of Alvovio products and a group of other
    /// products, from the UI's product list.
    /// </summary>
    public class Products : SdUserControl
    {
        public Products()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "Products";
            Size = new Size(240, 500);
            ResumeLayout(false);

            if (AppUi.Current == null)
            {
                return;
            }

            ProductsViewModel productsViewModel = new ProductsViewModel(this);
            productsViewModel.SelectedProductList = new BindingList<Product>(AppUi.Current.ProductList);
            productsViewModel.InstalledProductList = new BindingList<Product>(AppUi.Current.InstalledProductList);
            (AppUi.Current as AppUi1).ProductsViewUi = productsViewModel;
            productsViewModel.Created();
        }
    }
}
