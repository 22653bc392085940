/*
 * Represents one entry of the side menu. Each entry holds the page view model shown when the
 * button is chosen, its sort order, its button identity and a pair of icon URIs. It raises
 * property-change notices so bound views swap icon and label when the selection changes. The full
 * constructor registers the new button with the app's MenuButtonsViewModel, which keys it by
 * Button and inserts it by Order, so AppUi.Current must be an AppUi3 whose MenuButtons already
 * exists. Pages that take sub-commands subscribe to SubCommand, and DisplayProductList hands the
 * button's product list and mode to the app-wide product filter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alvovio.Diag.Framework;
using System.Windows.Controls;


namespace Alvovio.Diag.Ui.Net3
{
    public class MenuButton : ViewModel
    {
        /// <summary>
        /// Kind of button: a plain page button, or one whose page takes sub-commands
        /// (OnSubCommand).
        /// </summary>
        public enum Type
        {
            MenuButton,
            MenuButton_SubMenu,
        }

        /***********************************************************************
        * Constructors
        ***********************************************************************/
        public MenuButton() : base()
        {
            // A new button starts unselected and enabled, with its product filter mode set to
            // Supported.
            IsSelected = false;
            IsEnabled = true;
            Mode = FilterProductEventArgs.ModeType.Supported;
        }


        public MenuButton(ViewModel viewModel, int order, AppUi.Button button, string name, string iconUriSelected, string iconUriNotSelected)
            : this()
        {
            // These fields are filled before the button registers itself, because registration
            // reads Button for the dictionary key and Order for the insertion position.
            ViewModel = viewModel;
            Order = order;
            Button = button;
            Name = name;
            _IconUriSelected = iconUriSelected;
            _IconUriNotSelected = iconUriNotSelected;
            ((AppUi.Current as AppUi3).MenuButtons).Add(this);
        }

        /// <summary>
        /// A button ordered by its button value, as the Save and SPE buttons are.
        /// </summary>
        public MenuButton(ViewModel viewModel, Type type, AppUi.Button button, string name, string iconUriSelected, string iconUriNotSelected)
            : this(viewModel, (int)button, button, name, iconUriSelected, iconUriNotSelected)
        {
        }

        /***********************************************************************
        * Properties
        ***********************************************************************/
        #region Properties
        private string _IconUriSelected;
        private string _IconUriNotSelected;

        private bool _IsSelected;

        public ViewModel ViewModel { get; private set; }
        public List<Product> ProductList { get; set; }

        /// <summary>
        /// Picks the icon for the current state; the IsSelected setter raises a change for
        /// UriSource so a bound image follows the selection.
        /// </summary>
        public string UriSource
        {
            get
            {
                return (IsSelected) ? _IconUriSelected: _IconUriNotSelected;
            }
        }

        public string Name { get; private set; }

        public AppUi.Button Button { get; private set; }
        
        public int Order { get; private set; }

        /// <summary>
        /// Passed along with ProductList by DisplayProductList, so it decides how the product panel
        /// treats this page's products.
        /// </summary>
        public FilterProductEventArgs.ModeType Mode { get; set; }

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;
                if (null != ProductList)
                {
                    int productCount = ProductList.Count;
                }
                // UriSource and IconText are announced together with IsSelected so bindings to the
                // icon and its label refresh whenever the selection flips.
                OnPropertyChanged("IsSelected");
                OnPropertyChanged("UriSource");

                OnPropertyChanged("IconText");
            }
        }

        public string IconText
        {
            get
            { 
                // Example: a button named "LoadPoint" shows "Load Point", and any other name is
                // shown unchanged; Name must not be null, since Equals is called on it.
                return Name.Equals("LoadPoint") ? "Load Point":Name; 
            }
        }

        private bool m_isEnabled;
        public bool IsEnabled 
        {
            get
            {
                return m_isEnabled;
            }
            set
            {
                m_isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        #endregion

        /***********************************************************************
        * Methods
        ***********************************************************************/
        public void OnSubCommand(object sender, MenuButtonArgs menuButtonArgs)
        {
            // With no handler attached, a sub-command is dropped without effect.
            if (null != SubCommand)
            {
                SubCommand(sender, menuButtonArgs);
            }
        }

        public event EventHandler<MenuButtonArgs> SubCommand;

        public void DisplayProductList()
        {
            // Raises the app-wide filter event; ProductsViewModel listens to it and rebuilds its
            // displayed list from the event's filter list and mode.
            AppUi.Current.OnFilterProductList(this, new FilterProductEventArgs(ProductList, Mode));
        }
    }
}
