using System.Collections.Generic;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// A wizard: its pages, the buttons at the bottom and the page shown. A front end adds its
    /// buttons (with NextButton, BackButton and CancelButton as their actions) and its pages,
    /// sets WizViewModel to its UI and calls DisplayFirstPage.
    /// </summary>
    public class Wiz : IWiz
    {
        private object _WizViewModel;

        public Wiz()
        {
            WizButtonList = new List<WizButton>();
            PageList = new List<WizPageViewModel>();
            CurrentIndex = -1;
        }

        #region Members

        public List<WizButton> WizButtonList { get; private set; }

        public List<WizButton> ButtonList { get { return WizButtonList; } }

        public List<WizPageViewModel> PageList { get; private set; }

        public WizPageViewModel CurrentPage { get; private set; }

        public WizPageViewModel PreviousPage { get; private set; }

        /// <summary>
        /// Index of the current page in PageList; -1 before the first page is shown.
        /// </summary>
        public int CurrentIndex { get; private set; }

        /// <summary>
        /// The view model that shows the wizard: an IWizUi (shown page by page) or an
        /// IWizViewModel (told to show its panel, and given this wizard).
        /// </summary>
        public object WizViewModel
        {
            get { return _WizViewModel; }
            set
            {
                _WizViewModel = value;
                IWizViewModel wizViewModel = value as IWizViewModel;
                if (wizViewModel != null)
                {
                    wizViewModel.Wiz = this;
                }
            }
        }

        public IWizUi WizUi
        {
            get { return _WizViewModel as IWizUi; }
        }

        #endregion

        #region Pages

        public void AddPage(WizPageViewModel page)
        {
            AddPage(page, PageList.Count);
        }

        /// <summary>
        /// Inserts the page at index; an index past the end adds it last.
        /// </summary>
        public void AddPage(WizPageViewModel page, int index)
        {
            page.Wiz = this;
            if (index >= PageList.Count)
            {
                PageList.Add(page);
            }
            else
            {
                PageList.Insert(index, page);
            }
        }

        /// <summary>
        /// Removes the page at index; the current page cannot be removed.
        /// </summary>
        public void RemovePage(int index)
        {
            if (index >= 0 && index < PageList.Count && index != CurrentIndex)
            {
                PageList[index].Wiz = null;
                PageList.RemoveAt(index);
                if (index < CurrentIndex)
                {
                    CurrentIndex--;
                }
            }
        }

        /// <summary>
        /// The first page of type T, or null.
        /// </summary>
        public WizPageViewModel FindPage<T>() where T : WizPageViewModel
        {
            return PageList.Find(p => p is T);
        }

        public void DisplayFirstPage()
        {
            if (PageList.Count > 0)
            {
                DisplayPage(0);
            }
        }

        void DisplayPage(int index)
        {
            PreviousPage = CurrentPage;
            CurrentIndex = index;
            CurrentPage = PageList[index];

            UpdateButtons();

            if (WizUi != null)
            {
                WizUi.DisplayWizPage(CurrentPage);
            }
            IWizViewModel wizViewModel = _WizViewModel as IWizViewModel;
            if (wizViewModel != null)
            {
                wizViewModel.DisplayWizPanel();
            }
        }

        #endregion

        #region Buttons

        /// <summary>
        /// The first button of the type, or null.
        /// </summary>
        public WizButton FindButton(WizButton.ButtonType type)
        {
            return WizButtonList.Find(p => p.Type == type);
        }

        public void ButtonAction(WizButton.ButtonType type, WizButton.Action action)
        {
            WizButton button = FindButton(type);
            if (button != null)
            {
                button.IsEnabled = (action == WizButton.Action.Enable);
            }
        }

        public void ButtonClick(WizButton.ButtonType type)
        {
            WizButton button = FindButton(type);
            if (button != null)
            {
                button.ButtonClick();
            }
        }

        public void DisableButtons()
        {
            foreach (WizButton button in WizButtonList)
            {
                button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Gives the buttons back the state the current page asks for.
        /// </summary>
        public void EnableButtons()
        {
            UpdateButtons();
        }

        public void RenableButtons()
        {
            EnableButtons();
        }

        /// <summary>
        /// Back is offered from the second page on, as the page allows; Next as the page allows,
        /// with its own label again; Cancel always.
        /// </summary>
        void UpdateButtons()
        {
            if (CurrentPage == null)
            {
                return;
            }

            foreach (WizButton button in WizButtonList)
            {
                switch (button.Type)
                {
                    case WizButton.ButtonType.Back:
                        button.IsVisible = CurrentPage.IsBackVisible;
                        button.IsEnabled = CurrentPage.IsBackEnabled && CurrentIndex > 0;
                        break;

                    case WizButton.ButtonType.Next:
                        button.ResetText();
                        button.IsEnabled = CurrentPage.IsNextEnabled;
                        break;

                    default:
                        button.IsEnabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Moves on when the page agrees; on the last page, or a page that ends the wizard, the
        /// wizard closes instead.
        /// </summary>
        public void NextButton()
        {
            if (CurrentPage == null || !CurrentPage.IsNextPageOk)
            {
                return;
            }

            if (CurrentPage.IsNextPageExit || CurrentIndex + 1 >= PageList.Count)
            {
                Exit();
            }
            else
            {
                DisplayPage(CurrentIndex + 1);
            }
        }

        public void BackButton()
        {
            if (CurrentIndex > 0 && CurrentPage.IsPrevPageOk)
            {
                DisplayPage(CurrentIndex - 1);
            }
        }

        public void CancelButton()
        {
            Exit();
        }

        #endregion

        /// <summary>
        /// Closes the wizard's panel, then the application.
        /// </summary>
        void Exit()
        {
            IWizViewModel wizViewModel = _WizViewModel as IWizViewModel;
            if (wizViewModel != null)
            {
                wizViewModel.Close();
            }
            ShutAppDown();
        }

        /// <summary>
        /// Ends the application when the wizard is done; front ends override it with their own
        /// way to stop.
        /// </summary>
        protected virtual void ShutAppDown()
        {
            if (AppUi.Current != null)
            {
                AppUi.Current.Shutdown();
            }
        }
    }
}
