/*
 * Drives a window that shows one view at a time in a Panel. DisplayPanel swaps the panel's only
 * child and records the view's close delegate and whether the window may close. SMRUi's Closing
 * handler reads both, cancelling a close and calling the delegate while IsWindowClosable is false.
 * The home view is always SMRUiList[0], so a subclass must fill the list and set Panel before
 * DisplayHome runs, as LPAUiViewModel does in its Created handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;


namespace Alvovio.Diag.Ui.Net3
{
    public abstract class SMRUiViewModel : WindowViewModel<SMRUi>, IWindowViewModel, ISMRHomeViewModel
    {
        public delegate void CloseView();

        internal CloseView CloseCurrentView { get; private set; }
        internal bool IsWindowClosable { get; private set; }
        private UIElement _UserControl;

        protected Panel Panel { get; set; }

        internal List<ISMRUi> SMRUiList { get; set; }

        public GlobalSmr.FinalResultType FinalResult { get; set; }

        public SMRUiViewModel()
        {
            SMRUiList = new List<ISMRUi>();
            FinalResult = GlobalSmr.FinalResultType.None;
        }

        public void DisplayPanel(UIElement uiElement, CloseView closeCurrentView)
        {
            // Views shown through this overload are marked not closable, so closing the window is
            // cancelled and their close delegate runs instead.
            DisplayPanel(uiElement, closeCurrentView, false);
        }

        public void DisplayPanel(UIElement uiElement, CloseView closeCurrentView, bool isWindowClosable)
        {
            _UserControl = uiElement;
            CloseCurrentView = closeCurrentView;
            IsWindowClosable = isWindowClosable;

            Panel.Children.Clear();
            Panel.Children.Add(uiElement);
        }

        public void DisplayHome()
        {
            DisplayPanel(SMRUiList[0].Control as UIElement, Exit);
            IsWindowClosable = true;
        }
        
        public void ExitHome(GlobalSmr.FinalResultType finalResult)
        {
            FinalResult = finalResult;

            // Reboot results show the rebooting view, whose view model calls Exit after a short
            // delay. IsWindowClosable is set so that the Closing handler does not cancel that
            // Exit.
            if (finalResult == GlobalSmr.FinalResultType.RebootAlvovio ||
                finalResult == GlobalSmr.FinalResultType.RebootWindows)
            {
                Panel.Children.Clear();
                Panel.Children.Add(new SMRUiRebootingViewModel(this).Control as UIElement);
                IsWindowClosable = true;
            }
            else
            {
                // DisplayHome runs first because it sets IsWindowClosable to true; without it,
                // Exit's close would be cancelled if the current view is not closable.
                DisplayHome();
                Exit();
            }
        }

        public void ClosePanel()
        {
        }

        public void Exit()
        {
            (this.Control as SMRUi).Close();
        }

        Nullable<bool> IWindowViewModel.ShowDialog()
        {
            return base.ShowDialog();
        }
    }

    public class LPAUiViewModel : SMRUiViewModel
    {
        public const string LpaTitle = "Alvovio Load Point Analysis";

        public string Title
        {
            get { return LpaTitle; }
        }

        public LPAUiViewModel()
        {
            Created += new ViewModelEventHandler(LPAUiViewModel_Created);
        }

        void LPAUiViewModel_Created(object sender, object eventArgs)
        {
            SMRUiList.Add(new LPAMainViewModel(this));
            // Panel must be taken from the window before DisplayHome, which clears and fills it.
            Panel = (this.Control as SMRUi).Panel;
            DisplayHome();
        }

        public override void RunningSilent(object sender, object eventArgs)
        {
            (SMRUiList[0] as LPAMainViewModel).Silent(sender, eventArgs);
            Close(this);
        }
    }
}
