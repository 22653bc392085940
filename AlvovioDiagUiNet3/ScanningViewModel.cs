/*
 * View model for the scan progress window. On Created it disables the menu buttons, subscribes to
 * the script engine's Done event and starts the engine. When Done fires it refreshes empty
 * documents, restores the menu buttons and closes the window. Cancelling and completion share a
 * lock on this instance and three flags: while the cancel confirmation box is open, completion
 * only records a delayed close. CancelScan then marks the window finished so the pending close can
 * go through.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// The view model for the Window that displays progress information about the current scan.
    /// </summary>
    internal class ScanningViewModel : WindowViewModel<Scanning>
    {
        private BackgroundWorker bw = new BackgroundWorker();

        public ScanningViewModel()
        {
            bw.WorkerReportsProgress = false;
            bw.WorkerSupportsCancellation = false;
            bw.DoWork += new DoWorkEventHandler(StartScan);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ScanDone);
            // The sub-item progress is reset to visible with an "Initializing" message before the
            // window appears.
            App.Current.ProgressSubItem.Reset(Progress.ModeType.Visible, "Initializing", 100);
            Created += new ViewModelEventHandler(ScanningViewModel_Created);
        }
        
        void ScanningViewModel_Created(object sender, object eventArgs)
        {
            SymHelpUi3.Current.MenuButtons.DisableAll();
            ScriptEngine.Current.Done += new ScriptEngine.DoneEventHandler(ScriptEngineDone);
            ScriptEngine.Current.Start();
        }

        void ScriptEngineDone()
        {
            // Unsubscribing first keeps a later engine run from calling back into this view model.
            ScriptEngine.Current.Done -= new ScriptEngine.DoneEventHandler(ScriptEngineDone);
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                FlowDoc3.UpdateEmptyDocs(db);
            }

            SymHelpUi3.Current.AddReadOnlyButtonsToUi();
            SymHelpUi3.Current.AddButton(AppUi.Button.Feedback);
            SymHelpUi3.Current.MenuButtons.EnableAll();
            SymHelpUi3.Current.OnMenuButtonRefresh();

            // Shares the lock with CancelScan; setting Canceled means later cancel requests no
            // longer call the engine's Cancel.
            lock (this)
            {
                this.Canceled = true;
                // Monitor locks are reentrant, so if Done runs on the same thread while the
                // confirmation box is open, this block still runs and only defers the close.
                if (this.DialogOpen)
                {
                    this.DelayedClose = true;
                    return;
                }

                CloseWindow();
            }
        }

        public void ViewTabReport()
        {
            CloseWindow();
        }

        public void ViewHome()
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            // ScanFinished is set before Close so Window_Closing lets the close through instead of
            // asking to cancel.
            this.DelayedClose = false;
            (this.Control as Scanning).ScanFinished = true;
            (this.Control as Scanning).Close();
        }

        private bool DialogOpen = false;
        private bool DelayedClose = false;
        private bool Canceled = false;

        /// <summary>
        /// The button passes no argument and cancels without asking; the window's Closing handler
        /// passes true and asks for confirmation first.
        /// </summary>
        public void CancelScan(bool ask = false)
        {
            lock (this)
            {
                DialogOpen = true;
                if (!Canceled)
                {
                    // Answering No leaves Canceled false, so the closing window stays open.
                    if (!ask || (MessageBox.Show("Are you sure you want to cancel the scan?", "Alvovio Help", MessageBoxButton.YesNo) == MessageBoxResult.Yes))
                    {
                        if (ScriptEngine.Current != null)
                        {
                            ScriptEngine.Current.Cancel();
                        }
                        Canceled = true;
                    }
                }
                // Completion came while the box was open, so the window is marked finished and the
                // pending close is not blocked.
                if (this.DelayedClose)
                {
                    Canceled = true;
                    (this.Control as Scanning).ScanFinished = true;
                }
                // Cleared on every path so a later completion closes the window directly.
                DialogOpen = false;
            }
        }

        private void StartScan(object sender, DoWorkEventArgs e)
        {
        }

        private void ScanDone(object sender, RunWorkerCompletedEventArgs e)
        {
            SymHelpUi3.Current.MenuButtons.EnableAll();
        }

        /// <summary>
        /// Read from App on each access, so it always reflects the shared overall progress.
        /// </summary>
        public Progress Overall
        {
            get
            {
                return App.Current.ProgressOverall;
            }
        }

        public Progress SubItems
        {
            get
            {
                return App.Current.ProgressSubItem;
            }
        }

        public enum DisplayTheItem
        {
            ScanRunning,
            ScanDone,
        }

        DisplayTheItem _DisplayItem;
        public DisplayTheItem DisplayItem
        {
            get 
            {
                return _DisplayItem;
            }
            set
            {
                _DisplayItem = value;
                // Raised so bindings switch between the running and done displays.
                OnPropertyChanged("DisplayItem");
            }
        }
    }
}
