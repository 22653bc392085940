/*
 * Builds a wizard and returns the WizUi form held by its view model.
 */
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    internal class WizProd
    {
        public static WizUi Create()
        {
            Wiz<WizUiViewModel> wiz = new Wiz<WizUiViewModel>();
            
            return (wiz.UiViewModel as WizUiViewModel).Control as WizUi;
        }
    }
}
