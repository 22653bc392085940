/*
 * Drives the scanning form. On Created it subscribes to the script engine's Done and DiskError
 * events and starts the scan. UiInit runs a BackgroundWorker that steps the progress bar in a loop
 * as a busy indicator. When Done fires, it stops the animation, adds result buttons based on the
 * report table and closes the form. If a cancel question is open at that moment, the close is
 * deferred to CancelScan. Three flags read and written under lock(this) coordinate these two
 * paths.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

using Alvovio.Diag.Framework;
using Alvovio.Help;
using Alvovio.Diag.Tables;
using CategoryType = Alvovio.Diag.Tables.SdProdScanTbl.CategoryType;

namespace Alvovio.Diag.Ui.Net2
{
    class ScanningViewModel : FormViewModel<Scanning>
    {
        /// <summary>
        /// Set only while CancelScan holds the lock, around its optional confirmation box.
        /// </summary>
        bool DialogOpen = false;
        /// <summary>
        /// Set when the scan finishes while the cancel question is open, so CancelScan closes the
        /// form afterwards.
        /// </summary>
        bool DelayedClose = false;
        /// <summary>
        /// Set when the scan was canceled or has finished; it stops CancelScan from canceling or
        /// prompting again.
        /// </summary>
        bool Canceled = false;
        BackgroundWorker _Bgw = new BackgroundWorker();

        internal Label ScanningLabel { get; set; }

        internal ProgressBar ScanningProgressBar { get; set; }

        internal FlowLayoutPanel ResultsFlowLayoutPanel { get; set; }

        internal ScanningViewModel()
        {
            this.Created += new ViewModelEventHandler(this.ScanningViewModel_Created);
        }

        /// <summary>
        /// ScanningProgressBar must be assigned before this call.
        /// </summary>
        internal  void UiInit()
        {
            // With Step 1 and a tick every 100 ms, a bar with Maximum 100 takes about 10 seconds
            // per sweep before it wraps.
            ScanningProgressBar.Step = 1;
            _Bgw.WorkerSupportsCancellation = true;
            _Bgw.DoWork +=new DoWorkEventHandler(ProgressBarUpdateThread);
            // BackgroundWorker raises ProgressChanged through the synchronization context of the
            // thread that called RunWorkerAsync, so the handler can touch the bar when started
            // from the UI thread.
            _Bgw.ProgressChanged += new ProgressChangedEventHandler(this.ProgressChanged);
            _Bgw.WorkerReportsProgress = true;
            _Bgw.RunWorkerAsync();            
        }

        void ScanningViewModel_Created(object sender, object eventArgs)
        {
            // The handlers are attached before Start so an early completion or disk error is not
            // missed.
            ScriptEngine.Current.Done += new ScriptEngine.DoneEventHandler(ScriptEngine_Done);
            ScriptEngine.Current.DiskError += new ScriptEngine.DiskSpaceErrorHandler(ScriptEngine_DiskError);
            ScriptEngine.Current.Start();
            App.Current.Sdb.IsDirty = true;
        }

        void ScriptEngine_DiskError(DiskSpace ds)
        {
            lock (this)
            {
                if (!((App)SymHelp.Current).IsSilentMode)
                {
                    // The flag keeps the 200 MB question to one showing per scan;
                    // ScriptEngine_Done resets it.
                    bool _Warn200MB = App.Current.VarList.Get<bool>("WarnAt200MB", false);
                    if (ds == DiskSpace.LessThan200 && !_Warn200MB)
                    {
                        string x = LtStringEx.Format("Warn200MB_LT",
                            new Object[] { "Alvovio Diagnostic Tool" });
                        DialogResult mb = SdMessageBox.Show(x, LtStringEx.Translate("Warning_LT"),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        // Answering No cancels the scan and stores the reason in the database; Yes
                        // lets the scan continue.
                        if (mb == DialogResult.No)
                        {
                            ScriptEngine.Current.Cancel();
                            using (Db db = App.Current.Sdb.OpenDb())
                            {
                                DbVar.Set<string>(db, "ScanCancelationReason", "Disk Space is less than 200 MB", new ObjectName(this));
                            }
                        }
                        // The flag is recorded whatever the answer.
                        App.Current.VarList.Add("WarnAt200MB", true);
                    }
                    else if (ds == DiskSpace.LessThan100)
                    {
                        // Below 100 MB there is no choice: the user is told, then the scan is
                        // canceled and the reason is stored.
                        string x = LtStringEx.Format("Error100MB_LT",
                            new Object[] { "Alvovio Diagnostic Tool" });
                        DialogResult mb = SdMessageBox.Show(x,
                            LtStringEx.Translate("RequiresAttention_LT"),
                            MessageBoxButtons.OK);
                        ScriptEngine.Current.Cancel();
                        using (Db db = App.Current.Sdb.OpenDb())
                        {
                            DbVar.Set<string>(db, "ScanCancelationReason", "Disk Space is less than 100 MB", new ObjectName(this));
                        }
                    }
                }
            }
        }

        void ScriptEngine_Done()
        {
            // The flag is reset so the next scan can warn at 200 MB again.
            App.Current.VarList.Add("WarnAt200MB", false);
            // Stops the animation loop, which checks for cancellation every 100 ms.
            _Bgw.CancelAsync();            
            ScanningProgressBar.Value = ScanningProgressBar.Maximum;
            // The handler detaches itself so a later run of the engine does not call into this
            // closed view model.
            ScriptEngine.Current.Done -= ScriptEngine_Done;            

            // One connection serves both report queries.
            using (Db db = App.Current.Sdb.OpenDb())
            {
                AddButton(db, CategoryType.Installation);
                AddButton(db, CategoryType.Alert);
            }

            BrileRoUi2.Current.AddButton(AppUi.Button.Continue);
            lock (this)
            {
                // This stops a later CancelScan from canceling an engine that has already
                // finished.
                Canceled = true;
                // DialogOpen is only true while CancelScan holds the lock, so this branch is taken
                // only when Done re-enters the lock on that same thread during the message box;
                // CancelScan then closes the form.
                if (DialogOpen)
                {
                    DelayedClose = true;                    
                }
                else
                {
                    ((Scanning)Control).ScanFinished = true;
                    ((SdForm)Control).Close();                    
                }
            }            
        }

        /// <summary>
        /// The category only picks the operator. Alert counts rows whose category equals Alert. Any
        /// other argument counts every non-Alert row, not just that category. For example, a report
        /// with only Alert rows yields the technical support button and no awaiting-assistance
        /// button.
        /// </summary>
        void AddButton(Db db, CategoryType category)
        {
            Sql<SdRptTbl> sql = new Sql<SdRptTbl>(db);
            SqlWhere.Operator op = category == CategoryType.Alert ? SqlWhere.Operator.EqualT : SqlWhere.Operator.NotEqualT;
            sql.Where.And<int>(SdRptTbl.CategoryI, op, (int)CategoryType.Alert);

            if (sql.IsRowsReturned())
            {
                if (category == CategoryType.Alert)
                {
                    BrileRoUi2.Current.AddButton(AppUi.Button.AlvovioTechnicalSupport);
                }
                else
                {
                    BrileRoUi2.Current.AddButton(AppUi.Button.AwaitingAssistance);
                }
            }
        }

        void ProgressBarUpdateThread(object sender, DoWorkEventArgs e)
        {
            // The reported percentage is ignored; each report moves the bar one step.
            while (!_Bgw.CancellationPending)
            {
                _Bgw.ReportProgress(0);//Update progress bar
                Thread.Sleep(100);
            }
        }

        void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ScanningProgressBar.PerformStep();
            // The bar wraps to 1 rather than 0, so it never looks empty.
            if (ScanningProgressBar.Value >= ScanningProgressBar.Maximum)
                ScanningProgressBar.Value = 1;
        }

        /// <summary>
        /// With ask false, the scan is canceled without a prompt.
        /// </summary>
        public void CancelScan(Boolean ask = false)
        {
            lock (this)
            {
                DialogOpen = true;
                //Don't close the scanning form if there is a question on canceling scan
                if (!Canceled)
                {
                    if (!ask || (ask && (SdMessageBox.Show(
                                        "Are you sure you want to cancel the scan?",
                                        "Alvovio Diagnostic Tool",
                                        MessageBoxButtons.YesNo
                                      ) == DialogResult.Yes)))
                    {
                        // The null check allows a cancel before any engine exists.
                        if (ScriptEngine.Current != null)
                        {
                            ScriptEngine.Current.Cancel();
                        }
                        Canceled = true;
                        ScanningLabel.Text = "Canceling...";
                    }
                }

                // This can happen if there is a dialog open when the Scan is Complete
                if (DelayedClose)
                {
                    Canceled = true;
                    ((Scanning)Control).ScanFinished = true;
                    ((SdForm)Control).Close();
                }
                DialogOpen = false;
            }
        }
    }
}
