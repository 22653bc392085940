using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    // WizProduct
    //
    // A product row in the product selection grid, together with its debug setting.
    public class WizProduct : Product
    {
        /// <summary>
        /// Bound to the Debug column. It always starts as "Disabled", whatever the source product
        /// holds.
        /// </summary>
        public string DebugStr { get; set; }

        /// <summary>
        /// Fields are copied one by one, so a new Product field has to be added here too.
        /// </summary>
        public WizProduct(Product product)
        {
            DebugStr = "Disabled";
            DisplayName = product.DisplayName;
            IsChecked = product.IsChecked;
            IsoName = product.IsoName;
            RowId = product.RowId;
            ShortName = product.ShortName;
            Status = product.Status;
        }
    }
}
