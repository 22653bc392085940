/*
 * Represents a product row in a checkable UI list, with a translated display name that is also
 * used for sorting.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.ComponentModel;

namespace Alvovio.Diag.Ui
{
    public class Product : UiPropertyChange, IComparable
    {
        public enum WhereType
        {
            InstalledProduct,
            SelectProduct,
            Alvovio,
            NonAlvovio,
        }

        private bool _IsChecked;
        private bool _IsEnabled;

        /// <summary>
        /// A new product starts unchecked and disabled, with its debug state set to Disabled.
        /// </summary>
        public Product()
        {
            Debug = new ProdDebug(ProdDebug.StateType.Disabled);
            _IsEnabled = false;
            _IsChecked = false;

        }

        public Product(string shortName)
            : this()
        {
            ShortName = shortName;
        }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.RowId)]
        public long RowId { get; set; }

        public string DisplayName { get; set; }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.Status)]
        public SdProdTbl.ProductStatus Status { get; set; }
        /// <summary>
        /// Every status other than NotInstalled counts as installed.
        /// </summary>
        public string StatusStr { get { return Status != SdProdTbl.ProductStatus.NotInstalled ? "Installed" : "Not Installed"; } }

        /// <summary>
        /// Only IsChecked and IsEnabled raise change notifications; the other properties change
        /// without notice.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.IsoName)]
        public string IsoName { get; set; }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.ShortName)]
        public string ShortName { get; set; }

        public ProdDebug Debug { get; set; }

        /// <summary>
        /// Looks up the text for IsoName in the current language, stores it in DisplayName through
        /// reflection, and raises a change notice for DisplayName.
        /// </summary>
        public void SetTranslation(DbLang dbLang)
        {
            SetTextForProperty(dbLang, "DisplayName", IsoName);
        }


        #region IComparable Members

        /// <summary>
        /// Sorts by DisplayName using a culture-sensitive comparison, with null names first. obj
        /// must be a Product, because any other object becomes null here and reading its
        /// DisplayName throws.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return String.Compare(this.DisplayName, (obj as Product).DisplayName);
        }

        #endregion
    }
}
