/*
 * Main view model for the load point tab. Setup waits for the Created event, which builds the
 * shared GlobalSmr and default LpSettings with the load point scan selected. It then creates the
 * Scan and Settings buttons, which share that GlobalSmr. Exit defers to the owning LPAUiViewModel,
 * and a silent run clicks the first button and then closes.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// View Model for the SMR Tab
    /// </summary>
    public class LPAMainViewModel : SMRUiMainViewModel, ISMRUi
    {
        private GlobalSmr _GlobalSmr;
        internal LpSettings LpSettings { get; set; }
        internal LPAUiViewModel LPAUiViewModel { get; private set; }
        public override string Title
        {
            get 
            {
                return String.Format("Scan with {0} to identify files to submit to Alvovio AntiVirus Research Center for further analysis.", "Alvovio Load Point Analysis");
            }
        }
        public override string Title1
        {
            get { return string.Empty; }
        }

        public LPAMainViewModel(LPAUiViewModel lPAUiViewModel)
        {
            this.LPAUiViewModel = lPAUiViewModel;
            Created += new ViewModelEventHandler(LPAMainViewModel_Created);
        }

        void LPAMainViewModel_Created(object sender, object eventArgs)
        {
            _GlobalSmr = new GlobalSmr();
            this.LpSettings = new LpSettings();
            this.LpSettings.ScanLP.IsSelected = true;
            this.ButtonList = new ObservableCollection<SMRHomePageButton>();
            this.ButtonList.Add(new LPAButScan(this, this._GlobalSmr));
            this.ButtonList.Add(new LPAButSetting(this, this._GlobalSmr));
            // ButtonList is a plain auto-property, so the binding learns of the new list only
            // through this explicit notification.
            OnPropertyChanged("ButtonList");
        }

        public override void Exit()
        {
            this.LPAUiViewModel.Exit();
        }

        public override void RunningSilent(object sender, object eventArgs)
        {
            // Index 0 is LPAButScan because of the add order above; reordering would change what
            // silent mode runs.
            ButtonList[0].Clicked();
            base.Close(this);
        }
    }
}
