using System;
using System.Windows.Forms;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// One group of the products pane: a check box per product of the group, bound to the
    /// product's IsChecked. Products that are not installed are shown but cannot be checked.
    /// </summary>
    internal class ProductGroupBoxViewModel : UserControlViewModel<ProductGroupBox>
    {
        /// <summary>
        /// Short names of products of other makers start with their maker's name.
        /// </summary>
        const string OtherMakerPrefix = "Msft";

        readonly ProductsViewModel _ProductsViewModel;

        internal Product.WhereType WhereType { get; private set; }

        internal ProductGroupBoxViewModel(ProductsViewModel productsViewModel, Product.WhereType whereType)
        {
            _ProductsViewModel = productsViewModel;
            WhereType = whereType;

            Control.GroupBox.Text = (whereType == Product.WhereType.Alvovio) ? "Alvovio Products" : "Other Products";

            foreach (Product product in productsViewModel.SelectedProductList)
            {
                if (IsInGroup(product, whereType))
                {
                    Control.FlowLayoutPanel.Controls.Add(CreateCheckBox(product));
                }
            }
        }

        internal static bool IsInGroup(Product product, Product.WhereType whereType)
        {
            bool isOtherMaker = product.ShortName != null &&
                product.ShortName.StartsWith(OtherMakerPrefix, StringComparison.OrdinalIgnoreCase);
            return (whereType == Product.WhereType.NonAlvovio) == isOtherMaker;
        }

        CheckBox CreateCheckBox(Product product)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.AutoSize = true;
            checkBox.Margin = new Padding(6, 2, 0, 2);
            checkBox.Text = product.DisplayName;
            checkBox.Tag = product;
            checkBox.Enabled = product.Status != SdProdTbl.ProductStatus.NotInstalled;
            checkBox.DataBindings.Add("Checked", product, "IsChecked", false, DataSourceUpdateMode.OnPropertyChanged);
            checkBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            return checkBox;
        }

        void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Product product = (sender as CheckBox).Tag as Product;
            product.IsChecked = (sender as CheckBox).Checked;
            _ProductsViewModel.OnProductSelectionChanged();
            AppUi.Current.OnProductSelectionChanged();
        }

        /// <summary>
        /// Makes the group as high as its products need, at most maxHeight, and returns the height
        /// it took.
        /// </summary>
        internal int SetHeight(int maxHeight)
        {
            GroupBox groupBox = Control.GroupBox;
            int frame = groupBox.Height - groupBox.DisplayRectangle.Height;
            int needed = frame + Control.FlowLayoutPanel.PreferredSize.Height + groupBox.Padding.Vertical;
            int height = Math.Max(0, Math.Min(maxHeight, needed));
            Control.Height = height;
            return height;
        }
    }
}
