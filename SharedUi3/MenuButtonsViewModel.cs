/*
 * Keeps the registry of menu buttons in two forms: a dictionary keyed by the button's AppUi.Button
 * text for lookup by click tag, and an ObservableCollection kept sorted by Order for binding.
 * OnButtonClick moves the single selection from the old button to the new one and puts the chosen
 * page's control into the shared window panel. DisableAll and EnableAll set the enabled flag on
 * every listed button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;


namespace Alvovio.Diag.Ui.Net3
{
    public class MenuButtonsViewModel : ViewModel
    {
        /***********************************************************************
        * Constructors
        ***********************************************************************/
        private Dictionary<string, MenuButton> _MenuButtonDictionary = new Dictionary<string, MenuButton>();

        public MenuButtonsViewModel()
            : base()
        {
            MenuButtonList = new ObservableCollection<MenuButton>();
        }

        /***********************************************************************
        * Methods
        ***********************************************************************/
        public MenuButton OnButtonClick(string name)
        {
            MenuButton menuButton = GetMenuButton(name);
            if (null != menuButton)
            {
                // Clicking the already-selected button changes nothing, so its page is not
                // reloaded into the panel.
                if (menuButton != SelectedMenuButton)
                {
                    // On the first click there is no earlier selection to clear.
                    if (null != SelectedMenuButton)
                    {
                        SelectedMenuButton.IsSelected = false;
                    }

                    SelectedMenuButton = menuButton;
                    SelectedMenuButton.IsSelected = true;
                    // The new selection is re-enabled even if DisableAll turned it off, and then
                    // its view model's control replaces whatever the shared window panel held.
                    SelectedMenuButton.IsEnabled = true;

                    ((AppUi.Current as AppUi3).SymHelpViewModel as SharedWindowViewModel).Panel = (SelectedMenuButton.ViewModel.Control as UIElement);
                }
            }
            // The looked-up button is returned even when it was already selected; an unknown name
            // gives null.
            return menuButton;
        }

        public bool IsPresent(string name)
        {
            if (null != GetMenuButton(name))
            {
                return true;
            }
            return false;
        }

        /***********************************************************************
        * Properties
        ***********************************************************************/
        #region Properties
        public ObservableCollection<MenuButton> MenuButtonList { get; private set; }

        private MenuButton _SelectedMenuButton;
        /// <summary>
        /// Setting this directly changes neither button's IsSelected nor the panel; only
        /// OnButtonClick does both.
        /// </summary>
        public MenuButton SelectedMenuButton
        {
            get
            {
                return _SelectedMenuButton;
            }
            set
            {
                _SelectedMenuButton = value;
            }
        }
        #endregion

        internal void Add(MenuButton menuButton)
        {
            try
            {
                // Dictionary.Add throws for a key already present, and the catch then skips the
                // list insertion, so a second button with the same AppUi.Button value never
                // appears in MenuButtonList.
                _MenuButtonDictionary.Add(menuButton.Button.ToString(), menuButton);
                int i = 0;
                bool added = false;
                // The new button goes before the first entry with a greater Order, so equal orders
                // keep registration order; example: orders 1, 3, 5 and a new 3 give index 2, after
                // the existing 3.
                foreach (MenuButton mb in MenuButtonList)
                {
                    if (mb.Order > menuButton.Order)
                    {
                        MenuButtonList.Insert(i, menuButton);
                        added = true;
                        break;
                    }
                    i++;
                }
                // No larger Order was found, which includes an empty list, so the button is
                // appended at the end.
                if (!added)
                {
                    MenuButtonList.Add(menuButton);
                }
                OnPropertyChanged("MenuButtonList");
            }
            catch (Exception)
            {
            }
        }

        public void DisableAll()
        {
            SetIsEnabled(false);
        }

        public void EnableAll()
        {
            SetIsEnabled(true);
        }

        private void SetIsEnabled(bool isEnabled)
        {
            foreach (MenuButton menuButton in MenuButtonList)
            {
                menuButton.IsEnabled = isEnabled;
            }
        }

        private MenuButton GetMenuButton(string name)
        {
            MenuButton menuButton;
            // TryGetValue throws ArgumentNullException for a null name rather than returning null.
            if (_MenuButtonDictionary.TryGetValue(name, out menuButton))
            {
                return menuButton;
            }
            return null;
        }
    }
}
