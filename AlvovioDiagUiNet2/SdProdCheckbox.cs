/*
 * A check box built from the SdProd's Name that keeps a reference to that SdProd.
 */
using System.Windows.Forms;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
    internal class SdProdCheckbox : SdCheckBox
    {
        internal SdProd SdProd { get; private set; }

        internal SdProdCheckbox(SdProd sdProd) : base(sdProd.Name) 
        {
            SdProd = sdProd;
        }
    }
}
