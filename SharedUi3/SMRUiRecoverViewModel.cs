/*
 * Recover screen built on SMRUiScanViewModel. It hides definitions and copy, relabels the remove
 * button Restore, and turns the remove action into a restore of the checked SpeSmrItem entries.
 */
using System.Windows;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Ui.Net3
{
    public class SMRUiRecoverViewModel : SMRUiScanViewModel
    {
        public override bool IsDisplayedDefintions { get { return false; } }
        public override bool IsVisibleCopyButton { get { return false; } }
        
        public override string RemoveButtonText { get { return "Restore"; } }

        public SMRUiRecoverViewModel(ISMRHomeViewModel iSMRHomeViewModel, SMRHomePageButton SMRHomePageButton)
            :base(iSMRHomeViewModel, SMRHomePageButton)
        {
        }

        public override void ButtonRemove()
        {
            int cnt = 0;

            foreach (SmrItem item in SmrItemList)
            {
                if (item.IsSelected && item is SpeSmrItem)
                {
                    cnt++;
                    (item as SpeSmrItem).SmrProgram.Action = SmrAction.Action_Restored;
                }
            }

            // The full SmrProgramList goes in, carrying the Action_Restored marks just set on the
            // checked entries.
            SMRHomePageButton.GlobalSmr.Smr.RestorePrograms(SMRHomePageButton.GlobalSmr.SmrProgramList);

            MessageBox.Show(string.Format("{0} items restored.", cnt));

            // Unchecking afterwards covers only SpeSmrItem entries, so any other checked item
            // stays checked.
            foreach (SmrItem item in SmrItemList)
            {
                if (item.IsSelected && item is SpeSmrItem)
                {
                    item.IsSelected = false;
                }
            }
        }
    }
}
