/*
 * Holds the state of one scan session. It builds a scan configuration from the user's settings
 * (rootkit mode, proxy, credentials), creates the Smr engine from that configuration, records
 * every engine message and raises it again as an event, and keeps the item filter counts in step
 * with the program list. UpdateIsRepDbAvailable checks whether the reputation service answers by
 * querying this program's own file. NewScanGuid stamps each scan with an id and a start time.
 */
using System;
using Alvovio.Diag.Framework;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Alvovio.Diag.Tables;
using System.Collections.Generic;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Ui
{
    public class GlobalSmr
    {
        /// <summary>
        /// Used both as the folder name under local application data and as the caption of the
        /// message box in IsScanOk.
        /// </summary>
        public const string SpeFolder = @"Alvovio Power Eraser";  
        /// <summary>
        /// Each alias has the value of the name it is set to, so local_full equals Spe and
        /// LoadPoint equals Lpa.
        /// </summary>
        public enum SmrType
        {
            Spe,
            Lpa,
            local_full = Spe,
            LoadPoint = Lpa,
        }
        /// <summary>
        /// Only the first eight names are distinct values, and every later name is an alias of one
        /// of them. So == treats Abort, UserCanceled and Exception as equal, and ToString on such a
        /// value may return any of its names.
        /// </summary>
        public enum FinalResultType
        {
            NoReport,
            ReportLp,
            ReportLpSave,
            ReportSpe,            
            RebootRootKit,
            RebootRemove,
            Canceled,
            ComputerCleanBeforeScan,
            None = NoReport,
            Completed = ReportLp,
            ScanComplete = ReportLp,
            DetectionsFoundAfterScan = ReportSpe,
            Applied = ReportSpe,
            RestartAndScanRequired = RebootRootKit,
            RebootAlvovio = RebootRootKit,
            RestartRequired = RebootRemove,
            RebootWindows = RebootRemove,
            Rebooting = RebootRemove,
            AbortedByUser = Canceled,
            Abort = Canceled,
            ScanCanceled = Canceled,
            RUN = NoReport,
            Ready = NoReport,
            eManual = NoReport,
            UserCanceled = Canceled,
            Abnormal = Canceled,
            Exception = Canceled,
            eFailed = Canceled,
            Found = ReportLp,
            NotFound = ReportLp,
            Running = ReportLp,
            eContinue = ReportLp,
            RESTART = RebootRootKit,
            PsdOnly = RebootRootKit,
            Wait = RebootRootKit,
            eManualRestart = RebootRootKit,
            REBOOT = RebootRemove,
            Reboot = RebootRemove,
            eRestart = RebootRemove,
        }
        private SmrConfiguration _SmrConfiguration;
        private SmrProgramList _SmrProgramList;

        /// <summary>
        /// Reads and writes through the current SmrSetting, so replacing SmrSetting changes what
        /// this property returns.
        /// </summary>
        public bool IsScanRootKit
        {
            get { return SmrSetting.ScanRootKit; }
            set { SmrSetting.ScanRootKit = value; }
        }
        /// <summary>
        /// Starts false and is changed only by UpdateIsRepDbAvailable.
        /// </summary>
        public bool IsRepDbAvailable { get; set; }
        public string ScanGuid { get; private set; }
        public DateTime StartTime { get; private set; }
        /// <summary>
        /// Each assignment attaches OnSmrMessage as the configuration's callback. Assigning through
        /// this property, as CreateSmr does, is what routes engine messages into SmrMessageList and
        /// the SmrMessage event.
        /// </summary>
        private SmrConfiguration SmrConfiguration
        {
            get { return _SmrConfiguration; }
            set
            {
                _SmrConfiguration = value;
                _SmrConfiguration.UserCallback = OnSmrMessage;
            }
        }  
        public Smr Smr { get; set; }
        /// <summary>
        /// Setting a list recounts the item filters from scratch, so the list must be non-null
        /// because the recount enumerates it.
        /// </summary>
        public SmrProgramList SmrProgramList 
        { 
            get { return _SmrProgramList; }
            set 
            {
                _SmrProgramList = value;
                SetFilterCounts();
            } 
        }
        public SmrItemFilters SmrItemFilters { get; set; }
        public SmrSetting SmrSetting { get; set; }
        public List<SmrMessage> SmrMessageList { get; set; }

        /// <summary>
        /// Raised from OnSmrMessage after the message has been recorded, and only when something is
        /// subscribed.
        /// </summary>
        public event SmrMessageslEventHandler SmrMessage;
        public delegate void SmrMessageslEventHandler(SmrStatusCode status, string message, string param, int result); 
        /// <summary>
        /// Creates empty filters, default settings and an empty message list; no configuration or
        /// Smr exists until CreateSmr runs.
        /// </summary>
        public GlobalSmr()
        {
            SmrItemFilters = new SmrItemFilters();
            SmrSetting = new SmrSetting();
            SmrMessageList = new List<SmrMessage>();
            IsRepDbAvailable = false;
        }
        public static string GetSpeHistoryFolder()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), SpeFolder);
        }
        /// <summary>
        /// Returns false only when the rootkit option is on and the user answers No to the reboot
        /// warning; with the option off, no dialog is shown.
        /// </summary>
        public bool IsScanOk()
        {
            if (SmrSetting.ScanRootKit)
            {
                if (MessageBox.Show("The bootlog rootkit analysis option has been selected." + Environment.NewLine +
                                    "This will reboot the system and then the Alvovio Power Eraser scan will be automatically run.", SpeFolder, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Each call replaces both the configuration and the Smr, applies every setting before the
        /// Smr is constructed from the configuration, and returns whether that new Smr reports that
        /// a reboot is required.
        /// </summary>
        public bool CreateSmr(string machineId)
        {
            SmrConfiguration = new SmrConfiguration(machineId);
            SmrConfiguration.ExcludeClass3Signed = false;
            if (SmrSetting.ScanRootKit || SmrSetting.UseRootKitResults)
            {
                // Boot-time rootkit detection also turns on the reboot option in the UI, unless
                // this scan reads the results of the boot that already happened.
                SmrConfiguration.RootkitDetectionMode = RootkitDetectionMode.Boot;
                if (!SmrSetting.UseRootKitResults)
                    AppUi.Current.EnableReboot(AppUi.RebootType.SpeRootKit, true);
            }

            if (SmrSetting.UseAuthentication)
            {
                SmrConfiguration.ProxyAuthorizationPassword = SmrSetting.Password;
                SmrConfiguration.ProxyAuthorizationUsername = SmrSetting.UserName;
            }

            // An explicit proxy server takes priority over the script and auto-detect options. A
            // port of 0 leaves the port off, so address host with port 8080 gives host:8080, and
            // with port 0 gives just host.
            if (SmrSetting.AutoConfig == SmrSetting.AutoConfigType.ProxyServer)
            {
                StringBuilder proxyServer = new StringBuilder(SmrSetting.ProxyAddress );
                if (SmrSetting.ProxyPort != 0)
                {
                    proxyServer.Append(@":" + SmrSetting.ProxyPort.ToString());
                }

                SmrConfiguration.ProxyServer = proxyServer.ToString();
            }
            else
            {
                // The script URL and auto-detect are set independently, so both can be on at once.
                if (SmrSetting.UseAutoScript)
                {
                    SmrConfiguration.ProxyAutoConfigureURL = SmrSetting.AutoScriptUrl;
                }
                if (SmrSetting.AutoConfig == SmrSetting.AutoConfigType.WebProxy)
                {
                    SmrConfiguration.ProxyAutoDetect = true;
                }
            }

            Smr = new Smr(SmrConfiguration);

            return Smr.RebootRequired;
        }
        /// <summary>
        /// When the network check's Status is false, no query is made and the property keeps its
        /// previous value. Otherwise the property becomes true only if both the wait and the result
        /// fetch succeed without throwing, each with a limit of 60000 ms (60 seconds).
        /// </summary>
        public bool UpdateIsRepDbAvailable()
        {
            Alvovio.Diag.Framework.WinApi.Network.IsNetv4Connected net = new Alvovio.Diag.Framework.WinApi.Network.IsNetv4Connected();
            if (net.Status)
            {
                SmrReputationQuery smrReputationQuery = new SmrReputationQuery();
                smrReputationQuery.BeginQuery("REPUTATION_QUERY_KEY_PLACEHOLDER",
                                                                            "reputation-service.example", "Support Tool", null);
                SmrFileInfo smrFileInfo = GetSymHelpSmrFileInfo();
                smrReputationQuery.AddToQuery(smrFileInfo);
                smrReputationQuery.SubmitQuery();
                try
                {
                    smrReputationQuery.WaitForResults(60000);

                    try
                    {
                        byte[] md5guid = SmrLpRep.HexStrToData(smrFileInfo.SHA256Hash);
                        smrReputationQuery.GetResult(md5guid, 60000);
                        IsRepDbAvailable = true;
                    }
                    catch (Exception)
                    {
                        IsRepDbAvailable = false;
                    }
                }
                catch (Exception)
                {
                    IsRepDbAvailable = false;
                }
            }

            return IsRepDbAvailable;
        }
        /// <summary>
        /// Sets the id and the local start time together, so StartTime always belongs to the
        /// current ScanGuid.
        /// </summary>
        public string NewScanGuid()
        {
            ScanGuid = SdGuid.Guid();
            StartTime = DateTime.Now;
            return ScanGuid;
        }
        /// <summary>
        /// Collects file info and both hashes for the running program's own file, then reads the
        /// row again so the new hash values are loaded.
        /// </summary>
        private SmrFileInfo GetSymHelpSmrFileInfo()
        {
            SmrFileInfo smrFileInfo = null;

            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                // Falls back to the assembly that holds App when GetEntryAssembly returns null.
                string fileName = (System.Reflection.Assembly.GetEntryAssembly() ?? typeof(App).Assembly).Location;
                FileInfoCollector fileInfoCollector = new FileInfoCollector(db);

                long FileId = fileInfoCollector.CollectFileInfo(fileName, SystemView.Current);
                Alvovio.Diag.Os.FileInfo fileInfo = Alvovio.Diag.Os.FileInfo.Lookup(db, FileId);

                fileInfoCollector.CollectFileHash(fileInfo, FileInfoCollector.HashType.Md5);
                fileInfoCollector.CollectFileHash(fileInfo, FileInfoCollector.HashType.Sha256);

                fileInfo = Alvovio.Diag.Os.FileInfo.Lookup(db, FileId);
                smrFileInfo = new SmrFileInfo(fileName, fileInfo.MD5, fileInfo.SHA256);
            }
            return smrFileInfo;
        }
        /// <summary>
        /// Records the message before raising the event, so SmrMessageList holds the full history
        /// even when nothing is subscribed.
        /// </summary>
        void OnSmrMessage(SmrStatusCode status, string message, string param, int result)
        {
            SmrMessageList.Add(new SmrMessage(status, message, param, result));
            if (SmrMessage != null)
            {
                SmrMessage(status, message, param, result);
            }
        }

        /// <summary>
        /// Adds one count per program, keyed by its type and its converted disposition; an empty
        /// list leaves every count at its reset value.
        /// </summary>
        private void SetFilterCounts()
        {
            SmrItemFilters.ResetFilterCounts();

            foreach (SmrProgram smrProg in _SmrProgramList)
            {
                SmrItemFilters.AddFilterCounts(smrProg.Type, SpeSmrItem.ConvertDisposition(smrProg.Disposition));
            }
        }
    }
}
