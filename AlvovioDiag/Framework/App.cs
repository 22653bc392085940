using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Alvovio.Diag.Framework
{
    #region App
    /// <summary>
    /// The running application, one per process (App.Current). The front end derives its app from
    /// this class, creates it at start and calls InitApp once. It holds the session database, the
    /// command line, the language and the progress shown while scanning.
    /// </summary>
    public class App
    {
        #region Delegates

        /// <summary>
        /// Puts displayElement into uiHostElement, the area of the main window that shows pages
        /// </summary>
        public delegate void DisplayUiElementHandler(object uiHostElement, object displayElement);

        /// <summary>
        /// Builds the menu of the main window
        /// </summary>
        public delegate void InitMenuHandler();

        /// <summary>
        /// The main window is shown
        /// </summary>
        public delegate void AppWindowRenderedEventHandler();

        /// <summary>
        /// The language changed to iso
        /// </summary>
        public delegate void IsoChangeEventHandler(string iso);

        #endregion

        #region Events

        public event AppWindowRenderedEventHandler AppWindowRendered;

        public event IsoChangeEventHandler IsoChanged;

        #endregion

        #region Constants

        /// <summary>
        /// The runtime the tool runs on
        /// </summary>
        public enum ClrType
        {
            Microsoft,
            /// <summary>
            /// A runtime shipped with the tool
            /// </summary>
            Pfx,
            Clr = Microsoft
        }

        /// <summary>
        /// What translated texts are for: the window (Gui, LabelText), data the tool writes out
        /// (DataOutput), texts of the resources (Resource). All read the one language table of the
        /// session database, in the current language.
        /// </summary>
        public enum TranslationContext
        {
            Default,
            Gui,
            DataOutput,
            LabelText,
            Resource,
        }

        /// <summary>
        /// Template of the session database in ExecutionDir, made by CreateDb from the table classes
        /// </summary>
        const string SdbTemplate = "Sdb.SdDb";

        /// <summary>
        /// Extension of the session database in the temp directory
        /// </summary>
        const string SdbExt = ".sdb";

        /// <summary>
        /// Extension of a saved session
        /// </summary>
        const string SaveExt = ".sdbz";

        /// <summary>
        /// Where the data patcher looks for updated data. The host is a placeholder, like the
        /// other service hosts of this tool; the file name is also looked for next to the program.
        /// </summary>
        const string DataPatchUrl = "http://update.example/sdupdate.7z";

        /// <summary>
        /// How long a silent run waits for the data patcher, as the UI does before scanning
        /// </summary>
        const int DataPatchWait = 15000;

        /// <summary>
        /// Archive of the files collected in PrivateTempDir
        /// </summary>
        const string FilesArchive = "Files.7z";

        #endregion

        #region Constructors

        /// <summary>
        /// The new app becomes App.Current
        /// </summary>
        public App()
        {
            Current = this;

            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(App).Assembly;
            ExecutionDir = Path.GetDirectoryName(assembly.Location);
            Version = assembly.GetName().Version.ToString();
            Title = "Alvovio Diagnostic Tool";
            Clr = ClrType.Microsoft;
            CmdLine = new CmdLine(new string[0]);
            _Iso = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();

            Sdb = new UserSdb();
            VarList = new Var();
            ProgressOverall = new Progress();
            ProgressSubItem = new Progress();
        }

        #endregion

        #region Methods

        #region Start

        /// <summary>
        /// Starts the app, once, before any window is shown.
        /// </summary>
        /// <param name="displayUiElement">Shows a page in the main window</param>
        /// <param name="initMenu">Builds the main window's menu</param>
        /// <param name="args">The command line</param>
        public void InitApp(DisplayUiElementHandler displayUiElement, InitMenuHandler initMenu, string[] args)
        {
            _DisplayUiElement = displayUiElement;
            _InitMenu = initMenu;
            CmdLine = new CmdLine(args);

            // -iso or -lang picks the language, else the language of the user's UI.
            string iso = CmdLine.GetCmdOption<string>(CmdLineOption.iso);
            if (string.IsNullOrEmpty(iso))
            {
                iso = CmdLine.GetCmdOption<string>(CmdLineOption.lang);
            }
            if (!string.IsNullOrEmpty(iso))
            {
                _Iso = iso.ToLower();
            }

            PrivateTempDir = Path.Combine(Path.GetTempPath(), SdGuid.Guid());
            Directory.CreateDirectory(PrivateTempDir);

            EnttTelemetry.use_debug_server = CmdLine.IsCmdLineOption(CmdLineOption.teldebug);
            EventLog.Create();
            Run.SendPing(Clr);

            // The data is downloaded while the app starts; WaitForDataPatcher applies it.
            _DataPatcher.BeginUpdateCheck(DataPatchUrl, false);

            // After a reboot the scan goes on in the database it was using.
            if (CmdLine.IsCmdLineOption(CmdLineOption.relaunch))
            {
                Sdb.OpenFromRelaunch();
            }

            // Without a UI no window starts the background part, so it runs here.
            if (!IsUiDisplayed())
            {
                InitAppInBackground();
                WaitForDataPatcher(DataPatchWait);
            }
        }

        /// <summary>
        /// The slow part of the start, run on a worker thread: creates the session database from
        /// the template, unless one is already open (relaunched or read from a file).
        /// </summary>
        public void InitAppInBackground()
        {
            if (string.IsNullOrEmpty(Sdb.FileNameInTemp))
            {
                Sdb.Settings.Title = Title;
                Sdb.Settings.Version = Version;
                Sdb.Settings.VersionMajor = VersionMajor;

                Sdb.Create(this, SdbTemplate, SdbExt);
                DebugLog.Current.Initialize(Sdb.FileNameInTemp + ".log", false, true);
                Sdb.Create();
            }
        }

        /// <summary>
        /// Waits up to timeout_ms, counted from the start of the download, for the data patcher,
        /// then applies its data to the session database.
        /// </summary>
        public void WaitForDataPatcher(int timeout_ms)
        {
            if (_DataPatcher.WaitForUpdateCheckToFinish(timeout_ms) && Sdb.IsPresent && !Sdb.IsReadOnly)
            {
                using (Db db = Sdb.OpenDb(new ObjectName(this)))
                {
                    _DataPatcher.ApplyUpdate(db);
                }
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Is there a window: not in silent mode (-s)
        /// </summary>
        public bool IsUiDisplayed()
        {
            return !IsSilentMode;
        }

        /// <summary>
        /// Called by the main window once it is shown, with the area that shows pages
        /// </summary>
        public void OnAppWindowRendered(object uiHostElement)
        {
            UiHostElement = uiHostElement;
            if (AppWindowRendered != null)
            {
                AppWindowRendered();
            }
        }

        /// <summary>
        /// Builds the menu of the main window
        /// </summary>
        public void InitMenu()
        {
            if (_InitMenu != null)
            {
                _InitMenu();
            }
        }

        /// <summary>
        /// Opens the session database for language lookups in the current language
        /// </summary>
        public DbLang OpenDbLang(ObjectName source = null)
        {
            DbLang dbLang = Sdb.OpenDbLang(source ?? new ObjectName());
            dbLang.IsoLang = Iso;
            return dbLang;
        }

        /// <summary>
        /// Opens the session database for language lookups in the current language, for texts of
        /// the given context
        /// </summary>
        public DbLang OpenDbLang(ObjectName source, TranslationContext context)
        {
            return OpenDbLang(source);
        }

        /// <summary>
        /// Opens the session database for language lookups in the current language, for texts of
        /// the given context
        /// </summary>
        public DbLang OpenDbLang(TranslationContext context)
        {
            return OpenDbLang(null, context);
        }

        /// <summary>
        /// Logs an error in the session database and, with a UI, shows it
        /// </summary>
        /// <param name="source">Where it happened</param>
        /// <param name="ex">The error</param>
        /// <param name="message">Text put before the error's message</param>
        public void ExceptionMessage(ObjectName source, Exception ex, string message)
        {
            string text = message + ex.Message;
            try
            {
                using (Db db = Sdb.OpenDb(source))
                {
                    DbLog.Entry(db, DbLog.EntryType.Exception, source, text + Environment.NewLine + ex.ToString());
                }
            }
            catch (Exception)
            {
            }

            if (IsUiDisplayed())
            {
                MessageBox.Show(text, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Name of the saved session: the session database's name with the saved extension
        /// </summary>
        public string GetSaveFilename()
        {
            return Path.GetFileNameWithoutExtension(Sdb.FileNameInTemp) + SaveExt;
        }

        /// <summary>
        /// Saves the session without asking: into the -dest folder, else onto the desktop.
        /// Errors are not asked about, so no message box stops a silent run.
        /// </summary>
        public void SilentSave()
        {
            string destDir = CmdLine.GetCmdOption<string>(CmdLineOption.dest);
            if (string.IsNullOrEmpty(destDir))
            {
                destDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }

            // Both values at maximum ask whether to report an error: the answer is no. Any other
            // call goes on with the save.
            DbFile.Save(Sdb.FileNameInTemp, Path.Combine(destDir, GetSaveFilename()),
                (ulong pos, ulong range) => pos != ulong.MaxValue || range != ulong.MaxValue);
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The app of this process
        /// </summary>
        public static App Current
        {
            get;
            private set;
        }

        /// <summary>
        /// The session database
        /// </summary>
        public UserSdb Sdb
        {
            get;
            private set;
        }

        /// <summary>
        /// Directory of the program, without a trailing separator
        /// </summary>
        public string ExecutionDir
        {
            get;
            protected set;
        }

        public CmdLine CmdLine
        {
            get;
            private set;
        }

        /// <summary>
        /// Two-letter code of the language shown, such as "en"
        /// </summary>
        public string Iso
        {
            get { return _Iso; }
            set
            {
                if (_Iso != value)
                {
                    _Iso = value;
                    if (IsoChanged != null)
                    {
                        IsoChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// A directory of this run in the temp directory, for files collected or extracted
        /// </summary>
        public string PrivateTempDir
        {
            get;
            private set;
        }

        /// <summary>
        /// Is there an archive of collected files in PrivateTempDir
        /// </summary>
        public bool IsArchivePresent
        {
            get { return !string.IsNullOrEmpty(PrivateTempDir) && File.Exists(Path.Combine(PrivateTempDir, FilesArchive)); }
        }

        /// <summary>
        /// Name of the tool
        /// </summary>
        public string Title
        {
            get;
            protected set;
        }

        /// <summary>
        /// Version of the program, such as "2.1.0.5"
        /// </summary>
        public string Version
        {
            get;
            protected set;
        }

        /// <summary>
        /// Title and major version, such as "Alvovio Diagnostic Tool 2"
        /// </summary>
        public string TitleWithMajorVersion
        {
            get { return string.Format("{0} {1}", Title, VersionMajor); }
        }

        string VersionMajor
        {
            get { return new System.Version(Version).Major.ToString(); }
        }

        public ClrType Clr
        {
            get;
            protected set;
        }

        /// <summary>
        /// Architecture of the operating system
        /// </summary>
        public SdOs.OsArchitecture Architecture
        {
            get { return Win.SdOs.Architecture; }
        }

        /// <summary>
        /// Id of this computer for telemetry, kept in the registry
        /// </summary>
        public string MachineId
        {
            get
            {
                if (_MachineId == null)
                {
                    _MachineId = TelemetryMachineId.Get();
                }
                return _MachineId;
            }
        }

        /// <summary>
        /// Silent mode (-s): no window; the scans asked for run and the session is saved
        /// </summary>
        public bool IsSilentMode
        {
            get { return CmdLine.IsCmdLineOption(CmdLineOption.s); }
        }

        /// <summary>
        /// Values shared by the parts of the app for this run
        /// </summary>
        public Var VarList
        {
            get;
            private set;
        }

        /// <summary>
        /// Progress of the whole scan
        /// </summary>
        public Progress ProgressOverall
        {
            get;
            private set;
        }

        /// <summary>
        /// Progress of the item running within the scan
        /// </summary>
        public Progress ProgressSubItem
        {
            get;
            private set;
        }

        /// <summary>
        /// The area of the main window that shows pages
        /// </summary>
        public object UiHostElement
        {
            get;
            protected set;
        }

        /// <summary>
        /// The page shown; setting it shows it in UiHostElement
        /// </summary>
        public object DisplayElement
        {
            get { return _DisplayElement; }
            set
            {
                _DisplayElement = value;
                if (_DisplayUiElement != null)
                {
                    _DisplayUiElement(UiHostElement, value);
                }
            }
        }

        #endregion

        #region Members

        private string _Iso;
        private string _MachineId;
        private object _DisplayElement;
        private DisplayUiElementHandler _DisplayUiElement;
        private InitMenuHandler _InitMenu;
        private InitialDataPatcher _DataPatcher = new InitialDataPatcher();

        #endregion
    }
    #endregion App
}
