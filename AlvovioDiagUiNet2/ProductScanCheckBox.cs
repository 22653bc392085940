/*
 * A checkbox that carries the product scan category it selects. It is auto-sized with a 10-pixel
 * left margin, the same margin as the notification label.
 */
using System.Windows.Forms;

using CategoryType = Alvovio.Diag.Tables.SdProdScanTbl.CategoryType;

namespace Alvovio.Diag.Ui.Net2
{
    internal class ProductScanCheckBox : SdCheckBox
    {
        internal CategoryType CategoryType { get; private set; }

        internal ProductScanCheckBox(CategoryType categoryType, string text)
            : base(text)
        {
            CategoryType = categoryType;
            AutoSize = true;
            Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
        }
    }
}
