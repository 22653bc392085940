/*
 * Home tab of the scanning UI. On Created it makes one GlobalSmr and three buttons that share it,
 * in the order scan, history, settings, and the settings button holds the scan button. On Loaded
 * it resumes a scan after a reboot. Exit saves results not yet applied and then marks the session
 * applied, and a silent run clicks the first button and closes.
 */
using System.Linq;
using System.Collections.ObjectModel;

namespace Alvovio.Diag.Ui.Net3
{
    public class SPEMainViewModel : SMRUiMainViewModel, ISMRUi
    {
        GlobalSmr _GlobalSmr;
        internal SPEButScan SPEButScan { get; set; }
        internal SPEUiViewModel SPEUiViewModel { get; private set; }

        public override string Title
        {
            get
            {
                return ("Scan with Alvovio Power Eraser to easily detect and remove threats from your computer.");
            }
        }

        public override string Title1
        {
            get
            {
                return ("You may also review the history to recover any files from previous sessions.");
            }
        }

        public SPEMainViewModel(SPEUiViewModel sPEUiViewModel)
        {
            SPEUiViewModel = sPEUiViewModel;

            this.Created += new ViewModelEventHandler(SPEMainViewModel_Created);
            this.Loaded += new ViewModel.ViewModelEventHandler(SPEMainViewModel_Loaded);
        }

        private void SPEMainViewModel_Created(object sender, object eventArgs)
        {
            _GlobalSmr = new GlobalSmr();

            // Order matters: RunningSilent clicks ButtonList[0], which must be the scan button.
            ButtonList = new ObservableCollection<SMRHomePageButton>();

            SPEButScan = new SPEButScan(this, _GlobalSmr);
            ButtonList.Add(this.SPEButScan);

            ButtonList.Add(new SPEButHistory(this, _GlobalSmr));

            ButtonList.Add(new SPEButSetting(this, _GlobalSmr, this.SPEButScan));

            OnPropertyChanged("ButtonList");
        }

        void SPEMainViewModel_Loaded(object sender, object eventArgs)
        {
            // Just rebooted?  resume where we left off            
            if (AppUi.Current.RebootState == AppUi.RebootType.ResumeScan)
            {
                // The reboot state is cleared before the scan starts, so the resume path runs only
                // once per reboot.
                AppUi.Current.ClearReboot();
                this.SPEButScan.Clicked();
            }
        }

        public override void Exit()
        {
            // Results are saved only when a scan produced a program list and no final result has
            // been set. FinalResult is then set to Applied, so a second Exit does not save again.
            if ((_GlobalSmr.SmrProgramList != null) && (SPEUiViewModel.FinalResult == GlobalSmr.FinalResultType.None))
            {
                SpeSave speSave = new SpeSave();

                speSave.Save(_GlobalSmr.SmrProgramList);
            }

            SPEUiViewModel.FinalResult = GlobalSmr.FinalResultType.Applied;
            SPEUiViewModel.Exit();
        }

        public override void RunningSilent(object sender, object eventArgs)
        {
            this.ButtonList[0].Clicked();

            this.Close(this);
        }
    }
}
