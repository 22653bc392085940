/*
 * Base for the report screens that own an SMRUiScan. It builds its own SmrItemFilters and, when
 * the control loads while visible, gets a list from the derived class through CreateDisplayList
 * and publishes it. A filter dialog that returns true rebuilds with isLoadedEvent false, while
 * load and visibility calls pass true so derived classes may return a cached list. Checkboxes
 * appear whenever either copy or remove is offered.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using static Alvovio.Diag.Ui.ViewModel;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Ui.Net3
{
    public abstract class SMRUiScanViewModelBase : UserControlViewModel<SMRUiScan>
    {
        #region Properties

        /// <summary>
        /// Each instance gets its own filters, so counts and choices are not shared between
        /// screens.
        /// </summary>
        protected SmrItemFilters SmrItemFilters { get; set; }
        public ObservableCollection<SmrItem> SmrItemList { get; private set; }

        public virtual bool IsVisibleDefinitions { get { return false; } }
        public virtual bool IsVisibleCopyButton { get { return false; } }
        public virtual bool IsVisibleCancelButton { get { return false; } }
        public virtual bool IsVisibleRemoveButton { get { return false; } }
        /// <summary>
        /// A derived class that offers only copy still gets checkboxes, as the load-point report
        /// does when FileNameOriginal is empty.
        /// </summary>
        public bool IsCheckboxDisplayed { get { return IsVisibleCopyButton || IsVisibleRemoveButton; } }

        public bool AreAnyItemsChecked
        {
            get
            {
                if (SmrItemList != null)
                {
                    foreach (var item in SmrItemList)
                    {
                        if (item.IsSelected)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
        #endregion

        #region Constructors

        public SMRUiScanViewModelBase(SMRUiScan sMRUiScan)
            : base(sMRUiScan)
        {
            Loaded += SMRUiScanViewModelBase_Loaded;
            SmrItemFilters = new SmrItemFilters();
        }

        #endregion

        private void SMRUiScanViewModelBase_Loaded(object sender, object eventArgs)
        {
            // A control that loads while hidden builds no list; for the load-point report, the
            // view's visibility handler calls Display later.
            if ((Control as SMRUiScan).Visibility == System.Windows.Visibility.Visible)
            {
                Display();
            }
        }

        /// <summary>
        /// Internal so that SMRUiScan can trigger a reload when it becomes visible.
        /// </summary>
        internal void Display()
        {
            DisplaySmrItemList(true);
        }

        protected abstract List<SmrItem> CreateDisplayList(bool isLoadedEvent);

        void DisplaySmrItemList(bool isLoadedEvent)
        {
            // A new collection is built each time, so the property notice is needed for bindings
            // to switch to it.
            SmrItemList = new ObservableCollection<SmrItem>(CreateDisplayList(isLoadedEvent));
            OnPropertyChanged("SmrItemList");
        }

        #region Filter

        public void FilterClick()
        {
            // Passing false hides the score range in the dialog; the list is rebuilt only when the
            // dialog returns true.
            bool? result = new SMRUiFilterViewModel(SmrItemFilters, false).ShowDialog();

            if (result.HasValue && result.Value)
            {
                DisplaySmrItemList(false);
            }
        }

        #endregion

        #region Checkbox

        public void SmrItemCheck()
        {
            OnPropertyChanged("AreAnyItemsChecked");
        }

        public void AllRiskCheckClicked(bool isChecked)
        {
            foreach (SmrItem item in SmrItemList)
            {
                item.IsSelected = isChecked;
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// Applies the same folder and item checks as the scan view model's copy but keeps no count
        /// and sends no notice; a file that fails to copy is skipped.
        /// </summary>
        public void ButtonCopy()
        {
            string copyToFolder = SdFolderBrowserDialog.ShowDialog("Select the folder the files will be copied to...", null);

            if (!string.IsNullOrEmpty(copyToFolder) && SdPath.CreateDirPath(copyToFolder))
            {

                foreach (SmrItem item in SmrItemList)
                {
                    if (item.IsSelected && !item.IsCopied && item.CanCopy)
                    {
                        try
                        {
                            File.Copy(item.FilePath, Path.Combine(copyToFolder, item.Name));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        #endregion

    }
}
