/*
 * Drives the SMR window by swapping a single user control into a host panel. It records which
 * close callback applies and whether the window may be closed. DisplayHome shows the main view
 * model's control with Exit as the close callback. ExitHome records a final result and then either
 * shows a rebooting view or returns home and closes. Subclasses must set Panel and UiMainViewModel
 * before any display method is used.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Tables;
using DialogResult = System.Windows.Forms.DialogResult;
using Panel = System.Windows.Forms.Panel;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2
{
    public class SMRUiViewModel : FormViewModel<SMRUi>
    {
        #region Fields

        private SdUserControl _UserControl;
        #endregion

        #region Public Properties

        public FinalResultType FinalResult { get; set; }
        public string Title { get; set; }
        protected Panel Panel { get; set; }
        public SMRUiMainViewModel UiMainViewModel { get; set; }
        internal CloseView CloseCurrentView { get; private set; }
        internal bool IsWindowClosable { get; private set; }

        #endregion

        #region Construction Methods

        public SMRUiViewModel()
        {
            // The result stays RUN until ExitHome records a different one.
            FinalResult = FinalResultType.RUN;
        }

        #endregion

        #region Delegate
        public delegate void CloseView();
        #endregion

        #region Public Methods

        public void Exit()
        {
            (Control as SMRUi).Close();
        }

        public void ExitHome(FinalResultType finalResult)
        {
            FinalResult = finalResult;

            // RESTART and REBOOT leave the window open on the rebooting view and mark it closable.
            // Any other result returns home and then closes the form.
            if (finalResult == FinalResultType.RESTART || finalResult == FinalResultType.REBOOT)
            {
                Panel.Controls.Clear();
                IsWindowClosable = true;

                Panel.Controls.Add(new SMRUiRebootingViewModel(this).Control);
                return;
            }


            DisplayHome();
            Exit();
        }

        #endregion

        public override void RunningSilent(object sender, object eventArgs)
        {
            UiMainViewModel.Silent(sender, eventArgs);
            Close(this);
        }

        #region Display Methods

        public void DisplayPanel(SdUserControl uiElement, CloseView closeCurrentView)
        {
            DisplayPanel(uiElement, closeCurrentView, false);
        }

        /// <summary>
        /// The panel holds one control at a time and is resized to that control's preferred size.
        /// The control is remembered so that UpdateUiSize can size the form later.
        /// </summary>
        public void DisplayPanel(SdUserControl uiElement, CloseView closeCurrentView, bool isWindowClosable)
        {
            _UserControl = uiElement;
            CloseCurrentView = closeCurrentView;
            IsWindowClosable = isWindowClosable;

            Panel.Controls.Clear();
            Panel.Controls.Add(uiElement);

            Panel.Height = uiElement.PreferredSize.Height;
            Panel.Width = uiElement.PreferredSize.Width;
        }
        #endregion

        #region Implementation
        #region Display

        /// <summary>
        /// Sizes the form to the control last shown through DisplayPanel, so it needs an earlier
        /// DisplayPanel call.
        /// </summary>
        public void UpdateUiSize()
        {
            (Control as SMRUi).Height = _UserControl.PreferredSize.Height;
            (Control as SMRUi).Width = _UserControl.PreferredSize.Width;
        }

        public void DisplayHome()
        {
            // The two-argument overload sets IsWindowClosable to false, so it is set back to true
            // afterwards. This keeps the home view always closable.
            DisplayPanel(UiMainViewModel.Control, Exit);
            IsWindowClosable = true;
        }
        #endregion
        #endregion
    }
}
