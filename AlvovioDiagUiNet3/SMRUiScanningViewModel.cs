/*
 * Base view model for the scanning window. It exposes the application's sub-item progress as
 * bindable properties and turns engine messages into progress steps. Derived classes attach
 * handlers to the shared BackgroundWorker _Bw. SmrDone is the shared completion handler: it stores
 * the collected messages, sends the stop ping and the scan counts, and then closes the window or,
 * in silent mode, saves the results before closing. Every sub-item progress update re-raises
 * change notifications so that bound controls refresh.
 */
using System;
using System.ComponentModel;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using static Alvovio.Diag.Ui.ViewModel;
using Alvovio.Diag.Ui.Net3;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    internal abstract class SMRUiScanningViewModel : WindowViewModel<SMRUiScanning>, ISMRUiScanningVM
    {
        protected SMRHomePageButton _SMRHomePageButton;
        public abstract string Title {get;}
        public abstract string Source { get; }
        public bool IsRepServerAvailable { get; set; }
        
        public string Operation
        {
            get
            {
                return App.Current.ProgressSubItem.Operation;
            }
        }
        public string Message
        {
            get
            {
                return App.Current.ProgressSubItem.Message;
            }
        }
        public double ProgressBarValue
        {
            get
            {
                return App.Current.ProgressSubItem.PositionFP;
            }
        }
        /// <summary>
        /// The bar's range is fixed at 0 to 1, with ProgressBarValue taken from PositionFP on that
        /// scale.
        /// </summary>
        public double ProgressBarMax
        {
            get
            {
                return 1.0;
            }
        }
        public double ProgressBarMin
        {
            get
            {
                return 0;
            }
        }
        public string ProgressText
        {
            get
            {
                return App.Current.ProgressSubItem.ProgressText;
            }
        }
        protected BackgroundWorker _Bw = new BackgroundWorker();
        /// <summary>
        /// Cancellation support is enabled because BackgroundWorker.CancelAsync throws
        /// InvalidOperationException when it is off.
        /// </summary>
        internal SMRUiScanningViewModel()
        {
            App.Current.ProgressSubItem.ProgressUpdated += new Progress.ProgressUpdatedEventHandler(ProgressSubItemUpdated);
            App.Current.ProgressSubItem.Reset(Progress.ModeType.count, "Initializing", 100);
            _Bw.WorkerReportsProgress = true;
            _Bw.WorkerSupportsCancellation = true;
        }
        internal SMRUiScanningViewModel(SMRHomePageButton SMRHomePageButton)
            : this()
        {
            // The worker handlers, SmrMessage and SmrDone all reach GlobalSmr through this button,
            // so it must be set before the worker runs.
            _SMRHomePageButton = SMRHomePageButton;
        }
        public void CancelButtonClicked()
        {
            try
            {
                // Any exception from the cancel request is ignored, so SetScanCanceled still runs;
                // it does nothing here, and derived classes may override it.
                _Bw.CancelAsync();
            }
            catch (Exception)
            {
            }
            SetScanCanceled();
        }
        internal virtual void SetScanCanceled()
        {
        }
        /// <summary>
        /// Runs the removal of the stored program list on the shared worker and finishes through
        /// SmrDone, as a scan does.
        /// </summary>
        private void Remove()
        {
            App.Current.ProgressSubItem.Reset(Progress.ModeType.count, "Removing risks", 100);
            _SMRHomePageButton.GlobalSmr.SmrMessage += new GlobalSmr.SmrMessageslEventHandler(SmrMessage);
            _Bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SmrDone);
            _Bw.DoWork += new DoWorkEventHandler(SmrRemove);
            _Bw.RunWorkerAsync();
        }
        private void SmrRemove(object sender, DoWorkEventArgs e)
        {
            _SMRHomePageButton.GlobalSmr.Smr.RemovePrograms(_SMRHomePageButton.GlobalSmr.SmrProgramList);
        }
        protected void UnHookProgress()
        {
            // Unsubscribing with fresh delegate instances works because delegates to the same
            // method on the same target compare equal.
            App.Current.ProgressOverall.ProgressUpdated -= new Progress.ProgressUpdatedEventHandler(ProgressOverallUpdated);
            App.Current.ProgressSubItem.ProgressUpdated -= new Progress.ProgressUpdatedEventHandler(ProgressSubItemUpdated);
        }
        private void ProgressSubItemUpdated(Progress sender)
        {
            // Raises change notifications for the progress-derived properties so bindings re-read
            // them from ProgressSubItem.
            OnPropertyChanged("Operation");
            OnPropertyChanged("Message");
            OnPropertyChanged("ProgressBarValue");
            OnPropertyChanged("ProgressBarMax");
            OnPropertyChanged("ProgressText");
        }
        private void ProgressOverallUpdated(Progress sender)
        {
        }
        protected void SmrMessage(SmrStatusCode status, string message, string param, int result)
        {
            string sparam;
            switch (status)
            {
                // Param carries a total such as "250 items". The suffix is stripped to 250, and
                // progress is reset in percentage mode with 250 as its total before this message
                // counts as a step; Convert.ToInt32 throws FormatException if anything non-numeric
                // remains.
                case SmrStatusCode.available:
                    if (!string.IsNullOrEmpty(param))
                    {
                        sparam = param.Replace(" items", string.Empty);
                        App.Current.ProgressSubItem.Reset(Progress.ModeType.percentage, Convert.ToInt32(sparam));
                    }
                    App.Current.ProgressSubItem.Increment(message + Environment.NewLine + Environment.NewLine + param);
                    break;
                case SmrStatusCode.identified:
                case SmrStatusCode.log:
                case SmrStatusCode.number:
                    App.Current.ProgressSubItem.Increment(message + Environment.NewLine + Environment.NewLine + param);
                    break;
                case SmrStatusCode.starting:
                case SmrStatusCode.unknown:
                    App.Current.ProgressSubItem.Increment("Compiling data");
                    break;
                // Reputation server failures only mark the reputation database unavailable and add
                // no progress step.
                case SmrStatusCode.rep_connect_failure:
                case SmrStatusCode.rep_db_unavailable:
                    _SMRHomePageButton.GlobalSmr.IsRepDbAvailable = false;
                    break;
                // Unlisted statuses show the status name above the message and param.
                default:
                    App.Current.ProgressSubItem.Increment(status.ToString() + Environment.NewLine + message + Environment.NewLine + param);
                    break;
            }
        }
        public void SmrDone(object sender, RunWorkerCompletedEventArgs e)
        {
            SaveSmrMessageList();

            // Elapsed time is measured from GlobalSmr.StartTime; for example, a start 90 seconds
            // ago reports 90 in the stop ping.
            TimeSpan ts = DateTime.Now.Subtract(_SMRHomePageButton.GlobalSmr.StartTime);
            if (e.Cancelled)
            {
                new PingStop(GlobalSmr.SmrType.local_full, _SMRHomePageButton.GlobalSmr.ScanGuid, PingStop.StatusType.user_cancel, ts.TotalSeconds);
            }
            else
            {
                // Scan counts are sent only on success; a cancelled run reports just the
                // user_cancel stop ping.
                new PingStop(GlobalSmr.SmrType.local_full, _SMRHomePageButton.GlobalSmr.ScanGuid, PingStop.StatusType.success, ts.TotalSeconds);
                SendSmrStatus();
            }
            // Outside silent mode the window is closed; in silent mode a non-null program list is
            // saved through SpeSave before Close(this).
            if (!IsSilentMode)
            {
                (this.Control as System.Windows.Window).Close();
            }
            else
            {
                if (_SMRHomePageButton.GlobalSmr.SmrProgramList != null)
                {
                    new SpeSave().Save(_SMRHomePageButton.GlobalSmr.SmrProgramList);
                }
                Close(this);
            }
        }
        /// <summary>
        /// Tallies each program by disposition, and counts every program other than not_suspicious
        /// as a detection, either from the detections database or from the engine. For example, one
        /// can_repair program with reason detections_db plus one not_suspicious program give
        /// CanRepair 1, NotSuspicious 1, DetectionsRep 1 and DetectionsEngine 0.
        /// </summary>
        private void SendSmrStatus()
        {
            SpeScanStatus s = new SpeScanStatus();

            // SmrProgramList is null when the scan failed before assigning it; no programs are
            // counted then.
            if (_SMRHomePageButton.GlobalSmr.SmrProgramList != null)
            foreach (SmrProgram p in _SMRHomePageButton.GlobalSmr.SmrProgramList)
            {
                switch (p.Disposition)
                {
                    case ProgramDisposition.not_suspicious:
                        s.NotSuspicious += 1;
                        break;
                    case ProgramDisposition.not_suspicious_cant_repair:
                        s.NotSuspiciousCantRepair += 1;
                        break;
                    case ProgramDisposition.can_repair:
                        s.CanRepair += 1;
                        break;
                    case ProgramDisposition.cant_repair:
                        s.CantRepair += 1;
                        break;
                }
                // Programs marked not_suspicious_cant_repair, and any disposition the switch does
                // not list, still count here as detections.
                if (p.Disposition != ProgramDisposition.not_suspicious)
                {
                    if (p.Reason == SmrReason.detections_db)
                    {
                        s.DetectionsRep += 1;
                    }
                    else
                    {
                        s.DetectionsEngine += 1;
                    }

                }
            }
            s.SendPing();

        }

        protected void SaveSmrMessageList()
        {
            // All messages are written in one transaction, and the list is cleared afterwards so a
            // later call does not write them twice; if a write throws, the transaction end and the
            // clear are both skipped.
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                Sql.TransactionBegin(db);
                foreach (Tables.SmrMessage o in _SMRHomePageButton.GlobalSmr.SmrMessageList)
                {
                    ((TableRow)o).Write(db);
                }
                Sql.TransactionEnd(db);
                _SMRHomePageButton.GlobalSmr.SmrMessageList.Clear();
            }
        }
    }
}
