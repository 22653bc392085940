/*
 * Declares an empty view model type for the ScanTestUi control.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    public class ScanTestUiViewModel:UserControlViewModel<ScanTestUi>
    {
        public ScanTestUiViewModel()
        {
        }
    }
}
