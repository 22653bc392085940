/*
 * Backs the product panel: it holds the installed products, the displayed list that the user ticks
 * and the translated labels, and tells the app whenever the selection may have changed. Init
 * subscribes to the app-wide filter event, fills the installed list and opens the expander, in
 * that order, so the Products control must already be set when Open runs. When a menu button asks
 * to filter, the handler swaps in a new displayed list built from the app's own product objects
 * and sends an update. Checkbox, select-all and clear actions also end in SendUpdate, after which
 * report tabs rebuild from SelectedProductList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;



using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class ProductsViewModel: UserControlViewModel<Products>
    {
        /***********************************************************************
        * Constructors
        ***********************************************************************/
        internal ProductsViewModel()
        {
            Init();
        }

        internal ProductsViewModel(Products products)
            : base(products)
        {
            Init();
        }

        private void Init()
        {
            IsClearDisplayed = false;

            // Attaching the handler before Fill means any later DisplayProductList from a menu
            // button rebuilds DisplayedList in this view model.
            AppUi.Current.FilterProductList += Current_FilterProductList;

            Fill();
               
            // Open needs the Products control passed to the constructor; it makes the expander
            // visible and expands it.
            Open();
        }

        /***********************************************************************
        * Properties
        ***********************************************************************/
        #region Public Properties
        public FilterProductEventArgs.ModeType Mode { get; set; }

        /// <summary>
        /// List of products being installed on the system.
        /// </summary>
        public ObservableCollection<Product> InstalledList { get; private set; }        

        /// <summary>
        /// List of products being displayed that may include installed
        /// products and those that have not been installed on the system.
        /// </summary>
        public ObservableCollection<Product> DisplayedList { get; set; }
        #endregion

        #region Public Read-Only Properties
        public string ProductsStr { get; private set; }

        public string ProductOpenExpanderStr { get; private set; }

        public string ProductCloseExpanderStr { get; private set; }

        public string InstalledProductHeaderStr { get; private set; }

        public string SupportedProductHeaderStr { get; private set; }
        #endregion

        #region Properties
        private bool _IsClearDisplayed;
        public bool IsClearDisplayed
        {
            get { return false; }
            set { 
                _IsClearDisplayed = value;
                OnPropertyChanged("IsClearDisplayed");
            }
        }
        #endregion

        /***********************************************************************
        * Methods
        ***********************************************************************/
        #region Public Methods
        void Current_FilterProductList(object sender, FilterProductEventArgs e)
        {
            // A new collection replaces the old one, so the change notice below makes bindings
            // pick up the new instance.
            DisplayedList = new ObservableCollection<Product>();
            Mode = e.Mode;
            Product product;
            foreach (Product tempProduct in e.FilterList)
            {
                // Entries are the app's own Product objects, matched by ShortName, so a product's
                // IsChecked state carries across filters; example: a filter entry whose ShortName
                // is "X" picks the first app product whose ShortName equals "X".
                if(null == (product =  AppUi.Current.ProductList.Find(p => p.ShortName.Equals(tempProduct.ShortName))))
                {
                    // A filter entry with no matching app product is reported in a message box and
                    // left out of the display.
                    MessageBox.Show("Current_FilterProductList NULL PRODUCT: " + tempProduct.ShortName);
                }
                else
                {
                    DisplayedList.Add(product);
                }
            }
            OnPropertyChanged("DisplayedList");
            // Filtering can hide or reveal ticked products, so listeners are told that the
            // selection may have changed.
            SendUpdate();
        }

        public void SetTranslation()
        {
            // Product names come from the Sdb language database; both lists must be non-null,
            // which Fill ensures before it calls this, and a product in both lists is translated
            // twice.
            using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                SetTranslation(dbLang, InstalledList);
                SetTranslation(dbLang, DisplayedList);
            }
            // Labels are read in the app's current language (App.OpenDbLang), opened after the
            // product language handle is closed.
            using (DbLang dbLang = App.Current.OpenDbLang(new ObjectName()))
            {
                SetTextForProperty(dbLang, "ProductsStr", "Products_LT");
                SetTextForProperty(dbLang, "ProductCloseExpanderStr", "CloseProducts_LT");
                SetTextForProperty(dbLang, "ProductOpenExpanderStr", "OpenProducts_LT");
                SetTextForProperty(dbLang, "InstalledProductHeaderStr", "DetectedProducts_LT");
                SetTextForProperty(dbLang, "SupportedProductHeaderStr", "SupportedProducts_LT");
            }
        }

        private void SetTranslation(DbLang dbLang, ObservableCollection<Product> list)
        {
            foreach (Product product_ in list)
            {
                product_.SetTranslation(dbLang);
            }
        }

        /// <summary>
        /// Open and Close both call Display first, so a panel collapsed by Hide reappears in the
        /// requested expanded state.
        /// </summary>
        public void Open()
        {
            Display();
            (Control as Products).ProductExpander.IsExpanded = true;
        }

        public void Close()
        {
            Display();
            (Control as Products).ProductExpander.IsExpanded = false;
        }

        /// <summary>
        /// Collapses the whole expander; Display, Open or Close bring it back.
        /// </summary>
        public void Hide()
        {
            (Control as Products).ProductExpander.Visibility = Visibility.Collapsed;
        }

        public void Display()
        {
            (Control as Products).ProductExpander.Visibility = Visibility.Visible;
        }

        public void Fill()
        {
            // An existing DisplayedList is kept, so a second Fill does not drop the current
            // filter.
            if (null == DisplayedList)
            {
                DisplayedList = new ObservableCollection<Product>();
            }

            // Installed products are loaded only once the Sdb has a temp file name; otherwise
            // InstalledList stays unset and neither translation nor an update happens.
            if (!string.IsNullOrEmpty(App.Current.Sdb.FileNameInTemp))
            {
                // The ObservableCollection constructor copies the app's items, so later changes to
                // the app list show only after Fill runs again.
                InstalledList = new ObservableCollection<Product>(AppUi.Current.InstalledProductList);
                SetTranslation();
                SendUpdate();
            }
        }

        public void SelectAllDisplayedProducts()
        {
            // Ticks only the products in the current filter, then announces the change once.
            foreach (Product product in DisplayedList)
            {
                product.IsChecked = true;
            }
            SendUpdate();
        }

        public List<string> SelectedProductList(ProductListFieldName fieldName)
        {
            // Only ticked products in DisplayedList are listed, in display order, each as its
            // ShortName or DisplayName; example: three shown, the second and third ticked,
            // ShortName requested, gives their two short names.
            List<string> shortProdNameList = new List<string>();
            string temp = "";

            foreach (Product product in DisplayedList)
            {
                if (product.IsChecked)
                {
                    switch (fieldName)
                    {
                        case ProductListFieldName.ShortName:
                            temp = product.ShortName;
                            break;
                        case ProductListFieldName.ProductName:
                            temp = product.DisplayName;
                            break;
                    }
                    shortProdNameList.Add(temp);
                }
            }
            
            return shortProdNameList;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Raises change notices and then calls AppUi.OnProductSelectionChanged, after which report
        /// tabs rebuild from SelectedProductList.
        /// </summary>
        public void SendUpdate()
        {
            OnPropertyChanged("InstalledList");
            OnPropertyChanged("ProductList");

            
            AppUi.Current.OnProductSelectionChanged();            
        }
        #endregion

        #region Event handlers
        internal void ClearClicked()
        {
            // Only displayed products are unticked; products outside the current filter keep their
            // IsChecked state.
            foreach (Product product in DisplayedList)
            {
                product.IsChecked = false;
            }
            SendUpdate();
        }
        #endregion

        #region Methods
        private void SetEnabled()
        {
            int numChecked = ProductCheckedCount();
            if (0 == numChecked)
            {
                EnableAll();
                IsClearDisplayed = false;
            }
            else if(1 == numChecked && FilterProductEventArgs.ModeType.Both == Mode)
            {
                DisableOtherType();
            }
            else if(Mode != FilterProductEventArgs.ModeType.Both)
            {
                EnableAll();
            }

            if (numChecked > 0 && !IsClearDisplayed)
            {
                IsClearDisplayed = true;
            }
        }

        private int ProductCheckedCount()
        {
            int count = 0;
            foreach (Product product in DisplayedList)
            {
                if (product.IsChecked) count++;
            }
            return count;
        }

        private void EnableAll()
        {
            foreach (Product product in DisplayedList)
            {
                 product.IsEnabled = true;
            }
        }

        private void DisableOtherType()
        {
            Product product = null;
            foreach(Product selectedProduct in DisplayedList)
            {
                if (selectedProduct.IsChecked)
                {
                    product = selectedProduct;
                    break;
                }
            }

            if (null != product)
            {
                SdProdTbl.ProductStatus status = product.Status;
                foreach (Product tempProduct in DisplayedList)
                {
                }
            }
        }
        #endregion
        #region Product Enums
        /// <summary>
        /// Chooses which field SelectedProductList returns for each ticked product.
        /// </summary>
        public enum ProductListFieldName
        {
            ShortName,
            ProductName
        }
        #endregion
    }
}
