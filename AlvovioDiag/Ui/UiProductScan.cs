/*
 * Holds a scan option's selected and enabled state, with change notification. One option can force
 * others on: a scan passes that option to SetToForSupportClick to subscribe. When the option
 * raises ClickedForSupport, each subscriber either saves its state and turns selected but
 * disabled, or, once the option is deselected, returns to the saved state.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Ui
{
    public class UiProductScan : UiPropertyChange
    {
        /// <summary>
        /// Snapshot taken when the support option forces this scan; null means no forced state is
        /// pending.
        /// </summary>
        UiProductScan _Previous;

        public event EventHandler ClickedForSupport;

        bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        bool _IsEnabled;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public string Title { get; set; }

        string _IsoTitle;

        public SdProdScanTbl.CategoryType Category { get; set; }

        //Is true if the UiProductScan is enabled and selected.
        public bool IsEnabledAndSelected
        {
            get
            {
                return (IsEnabled && IsSelected) ? true : false;
            }
        }

        /// <summary>
        /// Copies only IsSelected and IsEnabled, which is all the snapshot needs; Title and
        /// Category stay unset.
        /// </summary>
        public UiProductScan(UiProductScan source)
        {
            IsSelected = source.IsSelected;
            IsEnabled = source.IsEnabled;
        }

        public UiProductScan(bool isSelected, string isoTitle, SdProdScanTbl.CategoryType category)
        {
            _IsoTitle = isoTitle;
            Title = isoTitle;
            Category = category;
            _IsEnabled = false;
            // Installed scans start enabled and selected if any product in
            // AppUi.Current.ProductList is installed, and each installed product is checked.
            // Otherwise IsEnabled stays false.
            if (category == SdProdScanTbl.CategoryType.Installed) {
                ConfigForInstalled();
            }
        }

        public void OnClickedForSupport()
        {
            if (ClickedForSupport != null) {
                ClickedForSupport(this, null);
            }
        }

        private void ConfigForInstalled()
        {
            foreach (Product product in AppUi.Current.ProductList) {
                if (product.Status == SdProdTbl.ProductStatus.Installed) {
                    IsEnabled = true;
                    IsSelected = true;
                    product.IsChecked = true;
                }
            }
        }

        public void SetToForSupportClick(UiProductScan forSupportOption)
        {
            forSupportOption.ClickedForSupport += HandleClickedForSupport;
        }

        /// <summary>
        /// Deselects the scan and drops the snapshot, so a later deselect of the support option
        /// restores nothing. IsEnabled is left unchanged.
        /// </summary>
        public void Clear()
        {
            _Previous = null;
            IsSelected = false;
        }

        /// <summary>
        /// The sender must be a UiProductScan. An enabled scan that sees the option selected saves
        /// its state, then turns disabled and selected. When the option is deselected, the scan
        /// restores the saved state. A scan that was already disabled saves nothing, so deselecting
        /// the option leaves it as it is.
        /// </summary>
        void HandleClickedForSupport(object sender, EventArgs e)
        {
            if ((sender as UiProductScan).IsSelected) {
                if (IsEnabled) {
                    _Previous = new UiProductScan(this);
                    IsEnabled = false;
                    IsSelected = true;
                }
            } else if (_Previous != null) {
                IsSelected = _Previous.IsSelected;
                IsEnabled = _Previous.IsEnabled;
                _Previous = null;
            } 
        }

        public static UiProductScan Find(IList<UiProductScan> list, SdProdScanTbl.CategoryType category)
        {
            foreach (var product in list) {
                if (product.Category == category) {
                    return product;
                }
            }
            return null;
        }
    }
}
