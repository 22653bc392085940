/*
 * Home-page button that opens a history panel of earlier sessions and lists their programs. A
 * click creates a record in the shared GlobalSmr for this machine and shows the history view in
 * the host owned by SPEMainViewModel. Closing disposes that record and returns to the home view.
 * DisplaySmr swaps in a recover view that closes the same way.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    public class SPEButHistory : SMRHomePageButton
    {
        /// <summary>
        /// Holds the history view model from the most recent click; each click replaces it.
        /// </summary>
        SMRUiHistoryViewModel _SMRUiHistoryViewModel;

        /// <summary>
        /// No check box is shown, so both check-box texts are empty and IsCheckBoxChecked is only
        /// stored.
        /// </summary>
        public override bool HasCheckBox
        {
            get { return (false); }
        }

        public override bool IsCheckBoxChecked
        {
            get;
            set;
        }

        public override string CheckBoxText1
        {
            get
            {
                return (string.Empty);
            }
        }

        public override string CheckBoxText2
        {
            get
            {
                return (string.Empty);
            }
        }

        public override string ImageSource
        {
            get
            {
                return ("/AlvovioDiagUiNet3;component/Images/History.jpg");
            }
        }

        public override string Info
        {
            get
            {
                return ("Review previous sessions");
            }
        }

        public override string Title
        {
            get
            {
                return ("History");
            }
        }

        public SPEButHistory(ViewModel viewModel, GlobalSmr globalSmr)
            : base(viewModel, globalSmr)
        {
        }

        public override void Clicked()
        {
            GlobalSmr.CreateSmr(Framework.App.Current.MachineId);

            _SMRUiHistoryViewModel = new SMRUiHistoryViewModel((this.ViewModel as SPEMainViewModel).SPEUiViewModel, this);
            (this.ViewModel as SPEMainViewModel).SPEUiViewModel.DisplayPanel(_SMRUiHistoryViewModel.Control as UIElement, new SMRUiViewModel.CloseView(this.CloseButton));
        }

        public override void CloseButton()
        {
            // Dispose and clearing run only when a record exists, so calling this again does not
            // dispose a second time.
            if (this.GlobalSmr.Smr != null)
            {
                this.GlobalSmr.Smr.Dispose();
                this.GlobalSmr.Smr = null;
            }

            (this.ViewModel as SPEMainViewModel).SPEUiViewModel.DisplayHome();
        }

        internal void DisplaySmr()
        {
            (this.ViewModel as SPEMainViewModel).SPEUiViewModel.DisplayPanel(new SMRUiRecoverViewModel((this.ViewModel as SPEMainViewModel).SPEUiViewModel, this).Control as UIElement, new SMRUiViewModel.CloseView(this.CloseButton));
        }

        /// <summary>
        /// Built anew on each read, so every caller gets a fresh list that reflects the current
        /// program list.
        /// </summary>
        public override System.Collections.Generic.List<Ui.SmrItem> DisplayList
        {
            get { return (this.CreateDisplayList()); }
        }

        private List<SmrItem> CreateDisplayList()
        {
            List<SmrItem> list = new List<SmrItem>();

            if (GlobalSmr.SmrProgramList != null)
            {
                foreach (var node in GlobalSmr.SmrProgramList)
                {
                    // Every program is listed without filtering and marked as not locatable,
                    // unlike the scan button's list, which applies the item filters.
                    SpeSmrItem speSmrItem = new SpeSmrItem(node);

                    speSmrItem.SetCanLocate(false);

                    list.Add(speSmrItem);
                }
            }

            return (list);
        }
    }
}
