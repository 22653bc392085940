using System;
using System.ComponentModel;
using System.Windows.Forms;

using Alvovio.Diag.Framework;
using Alvovio.Help.Globals;
using Alvovio.Help.UI;

namespace Alvovio.Help
{
    /// <summary>
    /// The start-up sequence of the Windows Forms front end, in the order Program runs it: the
    /// run mode comes from the command line, Initialize starts the app, DetectInstalledProducts
    /// makes the session database and loads the product plugins (each records whether its
    /// product is installed), and the initial data collection (begun in the background for the
    /// window, done on the caller's thread otherwise) waits for the data patcher and fills the
    /// report documents the plugins left empty.
    /// </summary>
    public class StartupSymHelp
    {
        /// <summary>
        /// How long the initial data collection waits for the data patcher, as before a scan.
        /// </summary>
        const int DataPatcherWait = 15000;

        readonly CmdLine _CmdLine;
        BackgroundWorker _Worker;

        /// <summary>
        /// Progress of the plugin loading and of the initial data collection: the total count
        /// (MessageType.Total) first, then each step done (MessageType.Loaded).
        /// </summary>
        public event AppPlugins.MessageEventHandler Progress;

        /// <summary>
        /// The initial data collection begun by BeginInitialDataCollection ended; raised on the
        /// thread that began it.
        /// </summary>
        public event EventHandler InitialDataCollectionDone;

        /// <summary>
        /// The run mode is known from the command line at once.
        /// </summary>
        public StartupSymHelp(CmdLine cmdLine)
        {
            _CmdLine = cmdLine;
            RunMode = GetRunMode();
        }

        #region Properties

        public RunMode RunMode { get; private set; }

        public UiProperties UiProperties { get; private set; }

        public bool IsInitialDataCollectionDone { get; private set; }

        /// <summary>
        /// The saved report given with -open, or the session database given with -relaunch.
        /// </summary>
        public string SdbFile { get; private set; }

        #endregion

        #region Start-up

        /// <summary>
        /// Starts the app on the command line; a run relaunched after a reboot first does the
        /// clean-up the reboot left to do.
        /// </summary>
        public void Initialize(UiProperties uiProperties)
        {
            UiProperties = uiProperties;

            SymHelp.Current.InitApp(DisplayUiElement, null, _CmdLine.CommandLine.ToArray());

            if (_CmdLine.IsCmdLineOption(CmdLineOption.relaunch))
            {
                IPostRebootCleanup cleanup = SdFactory.Create<IPostRebootCleanup>();
                if (cleanup != null)
                {
                    cleanup.PostRebootCleanup();
                }
            }
        }

        /// <summary>
        /// -s is silent; -extractfiles and -extractevtlogs extract from a saved report;
        /// -disable or -enable switch the products' debug logging; -relaunch goes on with the
        /// database of a run that rebooted and -open shows a saved report read-only; -wizprod,
        /// -wizqa and -wizno start the wizard. Else the window starts on a new session.
        /// </summary>
        RunMode GetRunMode()
        {
            if (_CmdLine.IsCmdLineOption(CmdLineOption.s))
            {
                return RunMode.Silent;
            }
            if (_CmdLine.IsCmdLineOption(CmdLineOption.extractfiles))
            {
                return RunMode.ExtractFiles;
            }
            if (_CmdLine.IsCmdLineOption(CmdLineOption.extractevtlogs))
            {
                return RunMode.ExtractEvtLogs;
            }
            if (_CmdLine.IsCmdLineOption(CmdLineOption.Debug_DisableAll) ||
                _CmdLine.IsCmdLineOption(CmdLineOption.Debug_EnableDefault))
            {
                return RunMode.DebugCommand;
            }
            if (_CmdLine.IsCmdLineOption(CmdLineOption.relaunch))
            {
                SdbFile = _CmdLine.GetCmdOption<string>(CmdLineOption.relaunch);
                return RunMode.ReopenSdb;
            }
            if (_CmdLine.IsCmdLineOption(CmdLineOption.open))
            {
                SdbFile = _CmdLine.GetCmdOption<string>(CmdLineOption.open);
                return RunMode.ReopenSdbReadOnly;
            }
            if (_CmdLine.IsWizMode())
            {
                return RunMode.Wizard;
            }
            return RunMode.Default;
        }

        /// <summary>
        /// Makes the session database from the template and loads the plugins of plugins.xml; each
        /// product plugin records in the database whether its product is installed. A relaunched
        /// run goes on with its session as it is.
        /// </summary>
        public void DetectInstalledProducts()
        {
            SymHelp.Current.InitAppInBackground();
            using (Db db = SymHelp.Current.Sdb.OpenDb(new ObjectName(this)))
            {
                SymHelp.Current.Sdb.Settings.WriteUiDotNet(db, (int)UiProperties.UiDotNet);
            }

            // A relaunched run goes on with the session it left before the reboot: the plugins
            // recorded its products and their data there already, and are not loaded into it again.
            if (RunMode == RunMode.ReopenSdb)
            {
                return;
            }

            AppPlugins appPlugins = new AppPlugins(SymHelp.Current);
            appPlugins.NewMessage += OnProgress;
            appPlugins.Load(false);
            appPlugins.NewMessage -= OnProgress;
        }

        /// <summary>
        /// Starts the initial data collection in the background; InitialDataCollectionDone is
        /// raised when it ends.
        /// </summary>
        public void BeginInitialDataCollection()
        {
            // The worker reports to the thread that begins it; before the window's message loop
            // runs, that thread has no Windows Forms context yet.
            if (!(System.Threading.SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }

            _Worker = new BackgroundWorker();
            _Worker.WorkerReportsProgress = true;
            _Worker.DoWork += (sender, e) => DoInitialDataCollection(_Worker);
            _Worker.ProgressChanged += (sender, e) => OnProgress((AppPlugins.MessageType)e.UserState, e.ProgressPercentage);
            _Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            _Worker.RunWorkerAsync();
        }

        /// <summary>
        /// The initial data collection: waits for the data patcher and fills the empty report
        /// documents. With a worker the progress goes through it; without, it is raised here.
        /// </summary>
        public void DoInitialDataCollection(BackgroundWorker worker)
        {
            Report(worker, AppPlugins.MessageType.Total, 2);

            SymHelp.Current.WaitForDataPatcher(DataPatcherWait);
            Report(worker, AppPlugins.MessageType.Loaded, 1);

            if (SymHelp.Current.Sdb.IsPresent)
            {
                using (Db db = SymHelp.Current.Sdb.OpenDb(new ObjectName(this)))
                {
                    // The documents are WPF flow documents: where WPF cannot be loaded (Mono has
                    // none) they stay empty, the failure is logged and the start goes on.
                    try
                    {
                        UpdateEmptyDocs(db);
                    }
                    catch (TypeLoadException ex)
                    {
                        DbLog.Entry(db, DbLog.EntryType.Exception, new ObjectName(this), "Report documents not filled: " + ex.Message);
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        DbLog.Entry(db, DbLog.EntryType.Exception, new ObjectName(this), "Report documents not filled: " + ex.Message);
                    }
                }
            }
            Report(worker, AppPlugins.MessageType.Loaded, 2);
        }

        /// <summary>
        /// Fills the report documents the plugins left empty. Kept apart so that a WPF assembly
        /// that cannot be loaded fails at this call, where DoInitialDataCollection catches it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void UpdateEmptyDocs(Db db)
        {
            FlowDoc3.UpdateEmptyDocs(db);
        }

        /// <summary>
        /// Opens the database to go on with: a saved report (-open) is read into the session,
        /// read-only, in the background; the database of a relaunch was opened by the app. The
        /// initial data collection then runs as for a new session.
        /// </summary>
        public void BeginReOpenSdb()
        {
            if (RunMode == RunMode.ReopenSdbReadOnly && !string.IsNullOrEmpty(SdbFile))
            {
                Alvovio.Diag.Ui.Net2.OpenReportFile openReportFile = new Alvovio.Diag.Ui.Net2.OpenReportFile(SdbFile);
                openReportFile.Open(true);
            }
            BeginInitialDataCollection();
        }

        #endregion

        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsInitialDataCollectionDone = true;
            if (e.Error != null)
            {
                App.Current.ExceptionMessage(new ObjectName(this), e.Error, "Initial data collection: ");
            }
            if (InitialDataCollectionDone != null)
            {
                InitialDataCollectionDone(this, EventArgs.Empty);
            }
        }

        void Report(BackgroundWorker worker, AppPlugins.MessageType type, int count)
        {
            if (worker != null)
            {
                worker.ReportProgress(count, type);
            }
            else
            {
                OnProgress(type, count);
            }
        }

        void OnProgress(AppPlugins.MessageType type, int count)
        {
            if (Progress != null)
            {
                Progress(type, count);
            }
        }

        /// <summary>
        /// Shows a page (a control) in the area of the main window that shows pages.
        /// </summary>
        static void DisplayUiElement(object uiHostElement, object displayElement)
        {
            Control host = uiHostElement as Control;
            Control page = displayElement as Control;
            if (host == null || page == null)
            {
                return;
            }
            host.SuspendLayout();
            host.Controls.Clear();
            page.Dock = DockStyle.Fill;
            host.Controls.Add(page);
            host.ResumeLayout();
        }
    }
}
