/*
 * Scan view model that passes its arguments unchanged to the base and always reports definitions
 * and the remove button as hidden.
 */
namespace Alvovio.Diag.Ui.Net3
{
    public class SMRUiScanLPAViewModel : SMRUiScanViewModel
    {
        public override bool IsDisplayedDefintions
        {
            get { return false; }
        }

        public override bool IsVisibleRemoveButton
        {
            get { return false; }
        }

        public SMRUiScanLPAViewModel(ISMRHomeViewModel iSMRHomeViewModel, SMRHomePageButton SMRHomePageButton)
            : base(iSMRHomeViewModel, SMRHomePageButton)
        {
        }
    }
}
