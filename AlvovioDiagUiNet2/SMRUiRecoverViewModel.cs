using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A removal of Power Eraser read back from the history: the list of the scan results, whose
    /// Remove button restores the checked files instead.
    /// </summary>
    public class SMRUiRecoverViewModel : SPEViewModel
    {
        public SMRUiRecoverViewModel(SMRUiViewModel sMRUiViewModel, SMRHomePageButton sMRHomePageButton)
            : base(sMRUiViewModel, sMRHomePageButton)
        {
            (Control as SPE).RemoveButton.Text = "Restore";
            (Control as SPE).CopyButton.Visible = false;
        }

        /// <summary>
        /// The checked files are marked Restore, the engine restores them, and the count is told.
        /// </summary>
        public override void ButtonRemove()
        {
            int cnt = 0;
            foreach (SmrItem item in SmrItemList)
            {
                if (item.IsSelected && item is SpeSmrItem)
                {
                    cnt++;
                    (item as SpeSmrItem).SmrProgram.Action = SmrAction.Restore;
                }
            }

            SMRHomePageButton.SmrScan.Smr.RestorePrograms(SMRHomePageButton.SmrScan.SmrProgramList);
            SdMessageBox.Show(string.Format("{0} items restored.", cnt));
        }
    }
}
