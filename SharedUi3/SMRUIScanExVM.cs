/*
 * Base view model for the scan results control. Subclasses supply the items through
 * CreateDisplayList and the filter action through FilterClick, and turn optional buttons on by
 * overriding the IsVisible properties. On the control's Loaded event it builds the toolbar buttons
 * once. Then, if the control is visible, it builds SmrItemList and enables the buttons according
 * to whether any item is selected. The view fills MapHeaderProperties as it creates columns and
 * reads it back to sort. Copying sends the selected files to a chosen folder and reports the count
 * with a ping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using static Alvovio.Diag.Ui.ViewModel;
namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Links a column's header text to the SmrItem property it binds, so a header click can become
    /// a sort key.
    /// </summary>
    public class MapHeaderProperty
    {
        public string Header { get; set; }
        public string PropertyName { get; private set; }
        public MapHeaderProperty(string header, string propertyName)
        {
            Header = header;
            PropertyName = propertyName;
        }
    }

    public abstract class SMRUiScanExVM : UserControlViewModel<SMRUiScanEx>
    {
        // Properties
        public enum IsVisibleCmdType { None, Copy }

        protected SMRUiScanEx View { get { return Control as SMRUiScanEx; } }
        protected IsVisibleCmdType IsVisibleCmd { get; set; }

        protected SmrItemFilters SmrItemFilters { get; set; }
        public virtual Boolean IsVisibleDefinitions { get { return false; } }
        public virtual Boolean IsVisibleCopyButton { get { return false; } }
        public virtual Boolean IsVisibleCancelButton { get { return false; } }
        public virtual Boolean IsVisibleRemoveButton { get { return false; } }
        public virtual Boolean IsDisplayedDefintions { get { return false; } }

        public ObservableCollection<SmrItem> SmrItemList { get; private set; }

        public List<MapHeaderProperty> MapHeaderProperties { get; private set; }

        /// <summary>
        /// Checkboxes are shown only when a copy or remove action exists to act on the selection.
        /// </summary>
        public bool IsCheckboxDisplayed { get { return IsVisibleCopyButton || IsVisibleRemoveButton; } }

        /// <summary>
        /// False for a null or empty list; otherwise it stops at the first selected item.
        /// </summary>
        public bool AreAnyItemsChecked
        {
            get
            {
                if (SmrItemList != null)
                {
                    foreach (SmrItem item in SmrItemList)
                    {
                        if (item.IsSelected)
                            return true;
                    }
                }
                return false;
            }
        }
        public ObservableCollection<ScanExButton> ButtonList { get; set; }


        // Methods
        public SMRUiScanExVM(SMRUiScanEx SMRUiScanEx)
            : base(SMRUiScanEx)
        {
            // Hooked here so the buttons and the list are built once the control has loaded.
            Loaded += (SMRUiScanExVM_Loaded);
            SmrItemFilters = new SmrItemFilters();
            MapHeaderProperties = new List<MapHeaderProperty>();
        }

        /// <summary>
        /// Marks the routed event handled. AddButtons must run before SmrItemCheck, which walks
        /// ButtonList.
        /// </summary>
        void SMRUiScanExVM_Loaded(object sender, object eventArgs)
        {
            (eventArgs as RoutedEventArgs).Handled = true;
            AddButtons();
            if (View.Visibility == Visibility.Visible)
            {
                DisplaySmrItemList(true);
                SmrItemCheck();
            }
        }


        /// <summary>
        /// This Method displays the Filter, Insight and Copy buttons on the Scan results.
        /// </summary>
        private void AddButtons()
        {
            // The null check stops repeated Loaded events from adding the buttons again. Filter
            // and Insight are always added; Copy only when a subclass sets IsVisibleCopyButton.
            if (ButtonList == null)
            {
                ButtonList = new ObservableCollection<ScanExButton>();
                ButtonList.Add(new ScanExButtonFilter(new EventHandler(FilterClick)));
                ButtonList.Add(new ScanExButtonInsight(new EventHandler(InsightClicked)));
                if (IsVisibleCopyButton)
                {
                    ButtonList.Add(new ScanExButtonCopy(new EventHandler(ButtonCopy)));
                 }
                OnPropertyChanged("ButtonList");
            }
        }

        /// <summary>
        /// Replaces the collection rather than editing it, so the change notification is needed for
        /// bindings to pick up the new instance.
        /// </summary>
        protected void DisplaySmrItemList(bool isLoadedEvent)
        {
            SmrItemList = new ObservableCollection<SmrItem>(CreateDisplayList(isLoadedEvent));
            OnPropertyChanged("SmrItemList");
        }
        protected void CreateHeader()
        {
        }

        protected abstract List<SmrItem> CreateDisplayList(bool isLoadedEvent);

        public abstract void FilterClick(object sender, EventArgs e);

        /// <summary>
        /// Sets every item's IsSelected to the header checkbox state, then updates the buttons;
        /// SmrItemList must already be built.
        /// </summary>
        public void AllRiskCheckClicked(Boolean isChecked)
        {
            foreach( SmrItem item in SmrItemList)
            {
                item.IsSelected = isChecked;
            }
            SmrItemCheck();
        }

        /// <summary>
        /// Turns Insight and Copy on only while at least one item is selected; SetEnabled leaves
        /// Filter on either way. ButtonList must already exist.
        /// </summary>
        public void SmrItemCheck()
        {
            bool isAnySelected = this.AreAnyItemsChecked;

            foreach (ScanExButton button in this.ButtonList)
            {
                button.SetEnabled(isAnySelected);
            }
 
        }

        // A copy button is only available for Spe and Lpa.
        public void ButtonCopy(object sender, EventArgs e)
        {
            // A null or empty path means no folder was chosen, and nothing is copied or reported.
            string path = SdFolderBrowserDialog.ShowDialog("Select the folder the files will be copied to...", null);
            if (!String.IsNullOrEmpty(path) && Alvovio.Diag.Framework.Win.SdPath.CreateDirPath(path))
            {
                int copyCount = 0;
                // Copy the files from the list.
                foreach (SmrItem item in SmrItemList)
                {
                     // Skips items that are unselected, already marked copied, or not copyable.
                     if (item.IsSelected && !item.IsCopied && item.CanCopy)
                    {
                        // The count is raised only after the copy succeeds, so failed copies,
                        // such as an existing target file, are reported and not counted.
                        try
                        {
                            // The target is the chosen folder joined with the item's Name.
                            File.Copy(item.FilePath, Path.Combine(path, item.Name));
                            copyCount++;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(item.Name + ": " + ex.Message);
                        }
                    }
                }
                // Sent once per run after a valid folder, with the Lpa copy type and the number of
                // successful copies, which may be zero.
                new PingCopy(PingCopy.CopyType.Lpa, copyCount);
            }
        }

        public void InsightClicked(object sender, EventArgs e)
        {
            (new InsightScanVM(this.SmrItemList)).ShowDialog();
        }


        private void ListViewColumnHeaderClickedHandler()
        {
        }

    }
}
