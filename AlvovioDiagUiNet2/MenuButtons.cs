/*
 * Defines the menu button model and the collection that owns the menu buttons. Each MenuButton
 * constructor that takes arguments registers the new button in the collection held by
 * AppUi.Current. That collection keys buttons by Name for lookup and keeps a list sorted by Order
 * for display. OnButtonClick moves the selection and raises Clicked, and Add raises ListChanged;
 * listeners rebuild or swap their UI from these two events. The selection state decides which icon
 * path UriSource returns.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Ui
{
    public class MenuButton : UiPropertyChange
    {
        private string _IconUriSelected;
        private string _IconUriNotSelected;
        private bool _IsSelected;
        private string _IconText;
        public ViewModel ViewModel { get; private set; }

        /// <summary>
        /// Returns the not-selected path while IsSelected is false. Either path is null for a
        /// button made with the parameterless constructor.
        /// </summary>
        public string UriSource
        {
            get
            {
                if (!IsSelected)
                    return _IconUriNotSelected;
                return _IconUriSelected;
            }
        }

        public AppUi.Button Button { get; private set; }
        public int Order { get; private set; }
        public string Name { get; private set; }

        public bool IsSelected
        {
            get { return _IsSelected; }
            // Also raises change notices for UriSource, which is derived from this flag, and for
            // IconText, so a bound icon and label refresh together.
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
                OnPropertyChanged("UriSource");
                OnPropertyChanged("IconText");
            }
        }

        /// <summary>
        /// Falls back to Name when no icon text was given. For example, buttons from the
        /// four-argument constructor show their name.
        /// </summary>
        public string IconText
        {
            get
            {
                if (_IconText != null)
                    return _IconText;
                return Name;
            }
        }

        public event EventHandler<MenuButtonArgs> SubCommand;
        private bool m_isEnabled;

        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set
            {
                m_isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// IsEnabled starts true, so a new button is usable until DisableAll or a caller turns it
        /// off.
        /// </summary>
        public MenuButton()
        {
            IsSelected = false;
            IsEnabled = true;
        }

        public MenuButton(ViewModel viewModel, string name, string iconUriSelected, string iconUriNotSelected)
            : this()
        {
            ViewModel = viewModel;
            Name = name;
            _IconUriSelected = iconUriSelected;
            _IconUriNotSelected = iconUriNotSelected;

            (AppUi.Current as AppUi1).MenuButtons.Add(this);
        }

        /// <summary>
        /// Name comes from button.ToString(), the enum text, while the name argument only becomes
        /// IconText, so lookups by name use the enum text. The button registers itself last, after
        /// Name and Order are set, because Add keys the button by Name and places it by Order.
        /// </summary>
        public MenuButton(ViewModel viewModel, int order, AppUi.Button button, string name, string iconUriSelected,
                          string iconUriNotSelected)
            : this()
        {
            ViewModel = viewModel;
            Order = order;
            Button = button;
            Name = button.ToString();
            _IconText = name;
            _IconUriSelected = iconUriSelected;
            _IconUriNotSelected = iconUriNotSelected;            
            

            (AppUi.Current as AppUi1).MenuButtons.Add(this);
        }

        public void OnSubCommand(object sender, MenuButtonArgs menuButtonArgs)
        {
            if (SubCommand != null)
                SubCommand(sender, menuButtonArgs);
        }
    }

    public class MenuButtons
    {
        private MenuButton _SelectedMenuButton;
        public List<MenuButton> MenuButtonList { get; private set; }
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
        public event EventHandler Clicked;
        public event EventHandler ListChanged;

        Dictionary<string, MenuButton> _MenuButtonDictionary = new Dictionary<string, MenuButton>();

        public MenuButtons()
        {
            MenuButtonList = new List<MenuButton>();
        }

        public MenuButton OnButtonClick(string name, MenuButtonArgs args = null)
        {
            MenuButton menuButton = GetMenuButton(name);

            // An unknown name, or a click on the button already selected, changes nothing and
            // raises no Clicked. The lookup result is still returned, which is null for an unknown
            // name.
            if (menuButton != null && menuButton != SelectedMenuButton)
            {
                if (SelectedMenuButton != null)
                {
                    SelectedMenuButton.IsSelected = false;
                }
                SelectedMenuButton = menuButton;
                SelectedMenuButton.IsSelected = true;
                // Selecting a button also enables it, so a button turned off by DisableAll is
                // enabled again once it is selected.
                SelectedMenuButton.IsEnabled = true;
                if (Clicked != null)
                    Clicked(menuButton, args);
            }

            return menuButton;
        }

        public bool IsPresent(string name)
        {
            if (GetMenuButton(name) != null)
                return true;
            return false;
        }

        public void Add(MenuButton menuButton)
        {
            // Keyed on Name, the key IsPresent and OnButtonClick look for: the enum text for a
            // button made with its enum, the given name otherwise. Throws if a button with the
            // same key is already present, and nothing is added to the list.
            _MenuButtonDictionary.Add(menuButton.Name, menuButton);

            // Inserts before the first item with a greater Order, so buttons with equal Orders
            // keep the order they were added in. Example: for a list with Orders 1 and 3, a new
            // Order 3 goes to the end, and a new Order 2 goes to position 1.
            int position = 0;
            bool added = false;
            foreach (MenuButton menuButtonItem in MenuButtonList)
            {
                if (menuButtonItem.Order > menuButton.Order)
                {
                    MenuButtonList.Insert(position, menuButton);
                    added = true;
                    break;
                }
                position++;
            }
            if (!added)
                MenuButtonList.Add(menuButton);

            if (ListChanged != null)
                ListChanged(menuButton, null);
        }

        /// <summary>
        /// Unsubscribes every Clicked and ListChanged handler one by one, then drops the selection
        /// and all buttons. It does not set IsSelected to false on them or raise ListChanged, so
        /// displays built from the list are not rebuilt by this call.
        /// </summary>
        public void ClearAll()
        {
            if (Clicked != null)
            {
                foreach (var eventHandler in Clicked.GetInvocationList())
                {
                    EventHandler method = (EventHandler)eventHandler;
                    Clicked -= method;
                }
            }

            if (ListChanged != null)
            {
                foreach (var eventHandler in ListChanged.GetInvocationList())
                {
                    EventHandler method = (EventHandler)eventHandler;
                    ListChanged -= method;
                }
            }

            _SelectedMenuButton = null;
            MenuButtonList.Clear();
            _MenuButtonDictionary.Clear();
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
            // A null name makes TryGetValue throw ArgumentNullException.
            if (_MenuButtonDictionary.TryGetValue(name, out menuButton))
            {
                return menuButton;
            }
            return null;
        }
    }

}
