/*
 * Detects an installed client from a registry ProductVersion value, sorts it into a release and an
 * edition based on that version string, and records where its folders are. FindProduct drives the
 * flow. SetStatus fills Status and Version and calls SetMV, which must run first because the
 * directory setters that branch on a release test read Local.MajorVersion. For SEP_EE_11_0 and
 * SEP_SB_12_0 most paths come from InstalledApps registry values; other releases read names from
 * the PathExpansionMap key, which FromPathExpansionMap expands. Results are passed to MapDir under
 * folder ids and stored in the static Local record, and the wizard UI extension is hooked either
 * by a command-line option or by a stored flag.
 */
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EP = Alvovio.Diag.Framework;
using DirectoryInfo = Alvovio.Diag.Os.DirectoryInfo;

namespace Alvovio.Diag.Products
{
    public class EPClient : ProductWrite, IPlugin
    {
        public const string ProductName      = "EPClient_LT";
        /// <summary>
        /// Used as the owner id of each RecognizedVersions entry and as the base name in
        /// ProductFileXml; through ShortName it also prefixes the EPClient.ProductType variable.
        /// </summary>
        public const string ProductShortName = "EPClient";
        /// <summary>
        /// Name of the stored bool flag that SetWizProdMode sets and RestoreFromDb reads to decide
        /// whether to subscribe Current_DisplayUiExt.
        /// </summary>
        public const string EpClientDisplayUiExt  = "EpClientDisplayUiExt";

        /// <summary>
        /// Filled from the CommonApplicationData OS variable at the start of FindProduct;
        /// SetAVLogDir combines it with a fixed relative folder for the two older releases.
        /// </summary>
        private string CommonAppDataPath;

        /// <summary>
        /// Static, so all instances share it. SetStatus, SetMV and the directory setters write into
        /// it, and its members keep their defaults (null paths, first enum members) until those
        /// run.
        /// </summary>
        public static EPClientInfo Local = new EPClientInfo();

        /// <summary>
        /// SetMV chooses the release family from the version prefix only; the edition is tracked
        /// separately in MajorVersion.
        /// </summary>
        public enum MajorRelease
        {
            SEP_11_0 = 0,
            SEP_12_0,
            SEP_12_1,
            SEP_12_1_2
        }

        /// <summary>
        /// Release plus edition, chosen in SetMV. The EE, SB or UNK part of the member name decides
        /// the edition text stored in the database, and SEP_EE_11_0 or SEP_SB_12_0 selects the
        /// registry-based path lookups.
        /// </summary>
        public enum MajorVersion
        {
            SEP_EE_11_0 = 0, //Enterprise Edition
            SEP_SB_12_0,
            SEP_EE_12_1,
            SEP_SB_12_1, //Small Business Edition
            SEP_UNK_12_1,
            SEP_EE_JAG,
            SEP_SB_JAG,
            SEP_UNK_JAG
        }

        /// <summary>
        /// Holds the detection results. Each path property is filled by its matching Set method
        /// only when that method's release condition holds, and otherwise stays null.
        /// </summary>
        public class EPClientInfo
        {
            public SdProdTbl.ProductStatus Status { get; set; }
            public EPClient.MajorVersion MajorVersion { get; set; }
            public EPClient.MajorRelease MajorRelease { get; set; }
            public string ConfigDir { get; set; }
            public string LogDir { get; set; }
            public string AVLogDir { get; set; }
            public string LueDataDir { get; set; }
            public string AVUserLogDir { get; set; }
            public string InstallScriptsDir { get; set; }
            public string AppDataDir { get; set; }
            public string AppDataBaseDir { get; set; }
            public string SiloAppDataBaseDir { get; set; }
            public string DefinitionDir { get; set; }
            public string IPSDefinitionDir { get; set; }
            public string InstallLogDir { get; set; }
            public string InstallDataDir { get; set; }
            public string DefinitionsRootDir { get; set; }
        }

        /// <summary>
        /// Product name
        /// </summary>
        public override string Name
        {
            get { return ProductName; }
            // The setters on these identity properties discard the assigned value, so the getters
            // return the constants regardless of any assignment.
            set {}
        }

        public override string ShortName
        {
            get { return ProductShortName;  }
            set {}
        }

        public override SdProdTbl.ProductType Type
        {
            get { return SdProdTbl.ProductType.Major; }
            set {}
        }

        public override bool IsDisplayed
        {
            get { return true; }
            set {}
        }

        public override List<string> ProductFileXml
        {
            // Builds a new one-element list on each read, naming EPClient.xml.
            get { return new List<string> { ProductShortName + ".xml" }; }
        }

        public override Assembly Assembly
        {
            get
            {
                return Assembly.GetExecutingAssembly();
            }
        }

        public override ObjectName Source
        {
            get
            {
                // Each read creates a new ObjectName that wraps this instance; SetMV passes it as
                // the origin of the stored edition variable.
                return new ObjectName(this);
            }
            set {}
        }

        /// <summary>
        /// Static copy of the log directory, filled by SetLogDir and readable without an instance;
        /// the private setter means only this class updates it.
        /// </summary>
        public static string LogDir { get; private set; }
        
        protected override ICollection<SdProdVersion> RecognizedVersions
        {
            get
            {
                // A fresh list is built on every access. Each entry pairs an exact version string
                // with a Recommended or Deprecated status, and SetWizProdMode walks it comparing
                // VersionString with the detected Version.
                return new List<SdProdVersion>
                {
                    new SdProdVersion(ShortName, "11.0.776.942",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.1000.1375", Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.1006.106",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.2000.1567", Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.2010.25",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.2020.56",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.3001.2224", Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.4000.2295", Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.4010.19",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.4014.26",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.4202.75",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.5002.333",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.6000.550",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.6005.562",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.6100.645",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.6200.754",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.6205.762",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.6300.803",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.7000.975",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.7101.1056", Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "11.0.7200.1147", Name, SdProdVersionTbl.VersionStatus.Deprecated),
                    new SdProdVersion(ShortName, "11.0.7300.1294", Name, SdProdVersionTbl.VersionStatus.Deprecated),
                    new SdProdVersion(ShortName, "12.0.122.192",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "12.0.1001.95",   Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "12.1.671.4971",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "12.1.1000.157",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "12.1.1101.401",  Name, SdProdVersionTbl.VersionStatus.Recommended),
                    new SdProdVersion(ShortName, "12.1.2015.2015", Name, SdProdVersionTbl.VersionStatus.Deprecated)
                };
            }
        }

        protected override ICollection<SdSecurityAdvisory> SecurityAdvisories
        {
            get
            {
                // A single advisory marks installs whose version falls between the two given
                // bounds as Vulnerable, together with a reference link.
                List<SdSecurityAdvisory> advisories = new List<SdSecurityAdvisory>
                {
                    new SdSecurityAdvisory(ProductShortName, "11.0.0.0", "11.0.1000.1375", "SYM09-006",
                        SdProdTbl.ProductStatus.Vulnerable,
                        "http://www.vendor.example/business/security_response/securityupdates/detail.jsp?fid=security_advisory&pvid=security_advisory&year=2009&suid=20090428_01")
                };
                return advisories;
            }
        }

        /// <summary>
        /// This method is called once after all the plugins have been loaded.
        /// </summary>
        public void Init(ObjectName source)
        {
            // Sits outside the try, so an exception thrown here is not caught by the handler
            // below.
            InitProduct();
            try
            {
                // Opens a database for this call only; the using block disposes it once the
                // help-link records are written.
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
                {
                    // Writes two keys, ProductUri and ProductLabel, for each of two ids: EP_LT
                    // maps to EPClient.0 and EP_SBE_LT maps to EPClient.1.
                    new SymHelpLink(SymHelpLink.Key.ProductUri, "EP_LT",     "EPClient.0").Write(db);
                    new SymHelpLink(SymHelpLink.Key.ProductUri, "EP_SBE_LT", "EPClient.1").Write(db);
                    new SymHelpLink(SymHelpLink.Key.ProductLabel, "EP_LT", "EPClient.0").Write(db);
                    new SymHelpLink(SymHelpLink.Key.ProductLabel, "EP_SBE_LT", "EPClient.1").Write(db);
                }
            }
            catch (Exception ex)
            {
                // A failure while opening or writing is shown to the user as the message followed
                // by the stack trace, and the method then returns normally.
                MessageBox.Show("Exception: " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handler for AppUi.DisplayUiExt, attached by SetWizProdMode or RestoreFromDb. It loads
        /// the wizard extension only when the runtime is DotNet.Four and does nothing for any other
        /// value.
        /// </summary>
        private void Current_DisplayUiExt(AppUi.DotNet dotNet, UiProductScans uiProductScan)
        {
            switch (dotNet)
            {
                case AppUi.DotNet.Four:
                    try
                    {
                        // Loads the named type from EPClientUi3.dll, passing this product and the
                        // scan UI. Any exception is swallowed, and the event returns with nothing
                        // loaded.
                        ScanUiExt.Load("EPClientUi3.dll", "Alvovio.Diag.Products.EPWizProd", this, uiProductScan);
                    }
                    catch (Exception) { }
                    break;
                default:
                    break;
            }
        }

        public override void FindProduct()
        {
            // Further detection runs only when SetStatus finds the ProductVersion value; otherwise
            // nothing is mapped or written.
            if (SetStatus() == SdProdTbl.ProductStatus.Recommended)
            {
                // Must be read before the directory setters because SetAVLogDir combines it into
                // the log path for the older releases. GetOSVarDir returns an empty string on
                // failure.
                CommonAppDataPath = GetOSVarDir(OsVarTbl.VarType.Dir, "CommonApplicationData");

                SetConfigDir();
                SetLogDir();
                SetAVLogDir();
                SetLueDataDir();
                SetInstallScriptsDir();
                SetInstallDataDir();
                SetAppDataDir();
                SetBaseDir();
                // These two calls skip the release check and read the INSTALLDIR and INSTALLDIR64
                // names from PathExpansionMap for every detected release.
                this.SetDir("INSTALLDIR", "EPClient.Folder.InstallDir");
                this.SetDir("INSTALLDIR64", "EPClient.Folder.InstallDir64");
                SetAppDataBaseDir();
                SetDefinitionDirs();
                SetInstallLogDir();
                SetInstallDirSrtsp32();
                SetInstallDirSrtsp64();
                // Command-line handling runs after detection; SetWizProdMode may then hook the UI
                // extension and switch the displayed UI.
                HandleCmdLineOptions();
                SetWizProdMode();
                // Writes a summary document named EPClientSummary whose content comes from a XAML
                // resource embedded in this assembly.
                new FlowDoc("EPClientSummary", SdResource.GetString(Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.INFO_EPClient.xaml"), new ObjectName(),
                    SdProd.ProductShortName.EPClient.ToString()).Write(Db);
            }
        }

        private SdProdTbl.ProductStatus SetStatus()
        {
            // The version is the ProductVersion value under the SMC key, read through the 64-bit
            // registry view.
            RegistryCollector regCol = new RegistryCollector(Db);
            try
            {
                long regID = regCol.CollectValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC",
                    "ProductVersion", SystemView.X64);
                StRegValue sRV = StRegValue.Lookup(Db, regID);
                // Only a present value marks the product Recommended and sets Version. SetMV runs
                // here because the directory setters that follow depend on Local.MajorVersion.
                if (StRegValue.IsPresent(sRV))
                {
                    Status = SdProdTbl.ProductStatus.Recommended;
                    Version = sRV.Value;
                    SetMV();
                }
            }
            catch (Exception) { }
            // Runs even when the value is missing or the read throws, so Local.Status mirrors
            // Status, which is then left unchanged.
            Local.Status = Status;
            return Status;
        }

        private void SetConfigDir()
        {
            string ConfigDir = "";
            try
            {
                // For SEP_EE_11_0 and SEP_SB_12_0 the folder is the path held in the SAVCE value
                // under InstalledApps (32-bit view); other releases use the SEPCONFIGDIR name in
                // PathExpansionMap.
                if ((Local.MajorVersion == MajorVersion.SEP_EE_11_0) || (Local.MajorVersion == MajorVersion.SEP_SB_12_0))
                {
                    DirectoryInfo objDir = DirectoryInfo.LookupFromRegistryValue(Db,
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps", "SAVCE", SystemView.X86);
                    ConfigDir = objDir.NativePath;
                }
                else
                {
                    ConfigDir = FromPathExpansionMap("SEPCONFIGDIR", SystemView.X86);
                }
            }
            catch (Exception) { }
            // Runs even when the lookup failed, in which case the empty initial string is mapped
            // and stored.
            MapDir(SystemView.X86, ConfigDir, "EPClient.Folder.ConfigDir");
            Local.ConfigDir = ConfigDir;
        }

        private void SetLogDir()
        {
            string LogDir = "";
            try
            {
                // Uses the same SAVCE lookup as SetConfigDir for the older releases, so the config
                // and log folders resolve to the same path there.
                if ((Local.MajorVersion == MajorVersion.SEP_EE_11_0) || (Local.MajorVersion == MajorVersion.SEP_SB_12_0))
                {
                    DirectoryInfo objDir = DirectoryInfo.LookupFromRegistryValue(Db,
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps", "SAVCE", SystemView.X86);
                    LogDir = objDir.NativePath;
                }
                else
                {
                    LogDir = FromPathExpansionMap("SEPLOGDIR", SystemView.X86);
                }
            }
            catch (Exception) { }
            // Must be qualified because the local variable LogDir hides the static property of the
            // same name; this line fills the static copy.
            EPClient.LogDir = LogDir;
            MapDir(SystemView.X86, LogDir, "EPClient.Folder.LogDir");
            Local.LogDir = LogDir;
        }

        private void SetAVLogDir()
        {
            string LogDir = "";
            try
            {
                if ((Local.MajorVersion == MajorVersion.SEP_EE_11_0) || (Local.MajorVersion == MajorVersion.SEP_SB_12_0))
                {
                    // Older releases build the path from CommonAppDataPath plus a fixed relative
                    // folder. If CommonAppDataPath is null, Path.Combine throws and the catch
                    // leaves the empty string.
                    LogDir = Path.Combine(CommonAppDataPath, "Alvovio\\Alvovio Endpoint Protection\\Logs");
                }
                else
                {
                    LogDir = FromPathExpansionMap("SAVLOGDIR", SystemView.X86);
                }
            }
            catch (Exception) { }
            MapDir(SystemView.X86, LogDir, "EPClient.Folder.AVLogDir");
            Local.AVLogDir = LogDir;
        }

        private void SetLueDataDir()
        {
            string LueDataDir = "";
            try
            {
                // Only releases other than SEP_EE_11_0 and SEP_SB_12_0 get this folder; for those
                // two nothing is mapped and Local.LueDataDir stays null.
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    LueDataDir = FromPathExpansionMap("LueData", SystemView.X86);
                    MapDir(SystemView.X86, LueDataDir, "EPClient.Folder.LueDataDir");
                    Local.LueDataDir = LueDataDir;
                }
            }
            catch (Exception) { }
        }

        private void SetAVUserLogDir()
        {
            string AVUserLogDir = "";
            try
            {
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    // Reads the SAVUSERLOGDIR name; the path is mapped and stored only inside the
                    // release check.
                    AVUserLogDir = FromPathExpansionMap("SAVUSERLOGDIR", SystemView.X86);
                    MapDir(SystemView.X86, AVUserLogDir, "EPClient.Folder.AVUserLogDir");
                    Local.AVUserLogDir = AVUserLogDir;
                }
            }
            catch (Exception) { }
        }

        private void SetInstallScriptsDir()
        {
            string InstallScriptsDir = "";
            try
            {
                // Same release gate as SetLueDataDir. If the lookup throws, the path is neither
                // mapped nor stored, because both calls come after it inside the try.
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    InstallScriptsDir = FromPathExpansionMap("SEPINSTALLSCRIPTSDIR", SystemView.X86);
                    MapDir(SystemView.X86, InstallScriptsDir, "EPClient.Folder.InstallScriptsDir");
                    Local.InstallScriptsDir = InstallScriptsDir;
                }
            }
            catch (Exception) { }
        }

        private void SetInstallDataDir()
        {
            string InstallDataDir = "";
            try
            {
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    InstallDataDir = FromPathExpansionMap("SEPINSTALLDATADIR", SystemView.X86);
                    MapDir(SystemView.X86, InstallDataDir, "EPClient.Folder.InstallDataDir");
                    Local.InstallDataDir = InstallDataDir;
                }
            }
            catch (Exception) { }
        }

        private void SetAppDataDir()
        {
            string AppDataDir = "";
            try
            {
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    AppDataDir = FromPathExpansionMap("APPDATA", SystemView.X86);
                    MapDir(SystemView.X86, AppDataDir, "EPClient.Folder.AppDataDir");
                    Local.AppDataDir = AppDataDir;
                }
            }
            catch (Exception) { }
        }

        public void SetBaseDir()
        {
            try
            {
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    string BaseDir = FromPathExpansionMap("BASEDIR", SystemView.X86);


                    if (!string.IsNullOrEmpty(BaseDir))
                    {
                        // A non-empty base directory is also passed to
                        // ScProcessAll.AddMinidumpPath.
                        ScProcessAll.AddMinidumpPath(Db, BaseDir);
                    }

                    MapDir(SystemView.X86, BaseDir, "EPClient.Folder.BaseDir");
                    // Cuts at the last backslash to get the parent folder, which is mapped as
                    // SiloBaseDir; for example, C:\P\Client becomes C:\P. With no backslash, the
                    // value is mapped unchanged.
                    int index = BaseDir.LastIndexOf('\\');
                    if (index >= 0)
                    {
                        BaseDir = BaseDir.Remove(index);
                    }
                    MapDir(SystemView.X86, BaseDir, "EPClient.Folder.SiloBaseDir");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Public helper that FindProduct uses for INSTALLDIR and INSTALLDIR64. It resolves a
        /// PathExpansionMap name, maps it under id and returns it, or returns null if anything
        /// throws.
        /// </summary>
        public string SetDir(string pathmap,string id)
        {
            try
            {
                string pathname = FromPathExpansionMap(pathmap, SystemView.X86);
                MapDir(SystemView.X86, pathname, id);
                return pathname;
            }
            catch
            {
            }
            return null;
        }

        private void SetAppDataBaseDir()
        {
            string AppDataBaseDir = "";
            try
            {
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    AppDataBaseDir = FromPathExpansionMap("APPDATABASE", SystemView.X86);
                    MapDir(SystemView.X86, AppDataBaseDir, "EPClient.Folder.AppDataBaseDir");
                    Local.AppDataBaseDir = AppDataBaseDir;
                    // As in SetBaseDir, the parent is taken by cutting at the last backslash; it
                    // is mapped and stored as the Silo variant next to the full path.
                    int index = AppDataBaseDir.LastIndexOf('\\');
                    if (index >= 0)
                    {
                        AppDataBaseDir = AppDataBaseDir.Remove(index);
                    }
                    MapDir(SystemView.X86, AppDataBaseDir, "EPClient.Folder.SiloAppDataBaseDir");
                    Local.SiloAppDataBaseDir = AppDataBaseDir;
                }
            }
            catch (Exception) { }
        }

        private void SetDefinitionDirs()
        {
            string DefinitionDir = "";
            long regID;
            RegistryCollector regCol = new RegistryCollector(Db);
            try
            {
                if ((Local.MajorVersion == MajorVersion.SEP_EE_11_0) || (Local.MajorVersion == MajorVersion.SEP_SB_12_0))
                {
                    // Older releases read two InstalledApps values, AVENGEDEFS and
                    // SyvenorData-cndcipsdefs, through the 64-bit view and use their expanded
                    // form; DefinitionDir is reused for both.
                    regID = regCol.CollectValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps",
                        "AVENGEDEFS", SystemView.X64);
                    StRegValue sRV = StRegValue.Lookup(Db, regID);
                    // Each definitions value is mapped only if the registry value exists.
                    if (sRV.Exists)
                    {
                        DefinitionDir = sRV.ExpandedValue;
                        MapDir(SystemView.X86, DefinitionDir, "EPClient.Folder.AVENGEDEFSDir");
                        Local.DefinitionDir = DefinitionDir;
                    }
                    regID = regCol.CollectValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps",
                        "SyvenorData-cndcipsdefs", SystemView.X64);
                    sRV = StRegValue.Lookup(Db, regID);
                    if (sRV.Exists)
                    {
                        DefinitionDir = sRV.ExpandedValue;
                        MapDir(SystemView.X86, DefinitionDir, "EPClient.Folder.cndcipsdefsDir");
                        Local.IPSDefinitionDir = DefinitionDir;
                    }
                }
                else
                {
                    // Other releases append a Definitions subfolder to the DEFINITIONSROOT entry,
                    // so C:\Data becomes C:\Data\Definitions; an empty lookup yields just
                    // \Definitions.
                    DefinitionDir = FromPathExpansionMap("DEFINITIONSROOT", SystemView.X86) + "\\Definitions";
                    MapDir(SystemView.X86, DefinitionDir, "EPClient.Folder.DefinitionsRootDir");
                    Local.DefinitionsRootDir = DefinitionDir;
                }
            }
            catch (Exception) { }
        }

        private void SetInstallLogDir()
        {
            string InstallLogDir = "";
            try
            {
                if ((Local.MajorVersion != MajorVersion.SEP_EE_11_0) && (Local.MajorVersion != MajorVersion.SEP_SB_12_0))
                {
                    InstallLogDir = FromPathExpansionMap("SEPINSTALLLOGDIR", SystemView.X86);
                    MapDir(SystemView.X86, InstallLogDir, "EPClient.Folder.InstallLogDir");
                    Local.InstallLogDir = InstallLogDir;
                }
            }
            catch (Exception) { }
        }

        private void SetMV()
        {
            //this method is to set the product MajorVersion and MajorRelease.
            RegistryCollector objReg;

            // The prefix tests run in order: 11.0 and 12.0 are each fixed to one edition without
            // reading the registry, while any other version reads the ProductType SKU.
            if (Version.StartsWith("11.0"))
            {
                Local.MajorRelease = EPClient.MajorRelease.SEP_11_0;
                Local.MajorVersion = EPClient.MajorVersion.SEP_EE_11_0;
            }
            else if (Version.StartsWith("12.0"))
            {
                Local.MajorRelease = EPClient.MajorRelease.SEP_12_0;
                Local.MajorVersion = EPClient.MajorVersion.SEP_SB_12_0;
            }
            else
            {
                objReg = new RegistryCollector(Db);
                try
                {
                    //Get product SKU under key SMC_COMMON  string "sepe" or "sepsb"
                    long InstalConfigProdType = objReg.CollectValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\Common",
                        "ProductType", SystemView.X64);
                    StRegValue StOsVer = StRegValue.Lookup(Db, InstalConfigProdType);
                    //For Product : SEP 12.1 RU0
                    if (Version.StartsWith("12.1.0") || Version.StartsWith("12.1.1"))
                    {
                        // The prefix test is textual. For example, 12.1.1000.157 starts with
                        // 12.1.1 and lands here, while 12.1.671.4971 does not and goes to
                        // SEP_12_1_2.
                        Local.MajorRelease = EPClient.MajorRelease.SEP_12_1;

                        // If ProductType is neither "sepe" nor "sepsb", the edition is unknown
                        // and MajorVersion is set to SEP_UNK_12_1.
                        if (StOsVer.ExpandedValue == "sepe")
                        {
                            Local.MajorVersion = EPClient.MajorVersion.SEP_EE_12_1;
                        }
                        else if (StOsVer.ExpandedValue == "sepsb")
                        {
                            Local.MajorVersion = EPClient.MajorVersion.SEP_SB_12_1;
                        }
                        else
                        {
                            Local.MajorVersion = EPClient.MajorVersion.SEP_UNK_12_1;
                        }
                    }
                    //For Product : SEP 12.1 RU1 and later products
                    else
                    {
                        Local.MajorRelease = EPClient.MajorRelease.SEP_12_1_2;
                        //to jugde the product major-minor version is 12.1.x.x or 12.1.1.0 or later
                        //divid the version string by Dot and get digital [2] 
                        int index1 = Version.IndexOf('.', 0);
                        // index2 is the second dot, so for 12.1.2015.2015 tempStr is 12.1, which
                        // parses with the invariant culture. A version with fewer than two dots
                        // leaves MajorVersion unchanged.
                        int index2 = Version.IndexOf('.', index1 + 1);
                        if (index2 != -1)
                        {
                            string tempStr = Version.Substring(0, index2);
                            double UIVersion = Convert.ToDouble(tempStr, CultureInfo.InvariantCulture);
                            if (UIVersion > -1)
                            {
                                // Same sepe, sepsb or other split as the branch above, but
                                // producing the JAG members.
                                if (StOsVer.ExpandedValue == "sepe")
                                {
                                    Local.MajorVersion = EPClient.MajorVersion.SEP_EE_JAG;
                                }
                                else if (StOsVer.ExpandedValue == "sepsb")
                                {
                                    Local.MajorVersion = EPClient.MajorVersion.SEP_SB_JAG;
                                }
                                else
                                {
                                    Local.MajorVersion = EPClient.MajorVersion.SEP_UNK_JAG;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Reached when the registry read or the number parse throws. MajorRelease
                    // keeps whatever value it had at that point, and the edition falls back to an
                    // unknown member chosen by the 12.1 prefix.
                    if (Version.StartsWith("12.1"))
                    {
                        Local.MajorVersion = EPClient.MajorVersion.SEP_UNK_12_1;
                    }
                    else
                    {
                        Local.MajorVersion = EPClient.MajorVersion.SEP_UNK_JAG;
                    }
                }
            }
            // The edition text is chosen by a substring of the enum member name (EE, SB or UNK),
            // so 11.0 reads Enterprise Edition and 12.0 reads Small Business Edition. The text is
            // stored as EPClient.ProductType with Source as its origin.
            DbVar dbVar = new DbVar(Db);
            string sProductType = string.Empty;
            if (Local.MajorVersion.ToString().Contains("EE"))
            {
                sProductType = "Enterprise Edition";
            }
            else if (Local.MajorVersion.ToString().Contains("SB"))
            {
                sProductType = "Small Business Edition";
            }
            else if (Local.MajorVersion.ToString().Contains("UNK"))
            {
                sProductType = "Unknown Edition";
            }

            dbVar.Set(ShortName + ".ProductType", sProductType, Source);
        }

        public override void RestoreFromDb()
        {
            // Reads the flag that SetWizProdMode stores, defaulting to false when it is absent,
            // and re-attaches the same DisplayUiExt handler when the flag is set.
            bool isDisplayUiExt = DbVar.Get<bool>(Db, EpClientDisplayUiExt, false);

            if (isDisplayUiExt)
            {
                AppUi.Current.DisplayUiExt += new AppUi.DisplayUiExtEventHandler(Current_DisplayUiExt);
            }
        }

        /// <summary>
        /// Method to handle command line options: -ep_debug and -ep_nodebug
        /// </summary>
        private void HandleCmdLineOptions()
        {
            // EpNoDebug is tested first, so when both options are given, debugging is disabled and
            // EpDebug is ignored.
            if (App.Current.CmdLine.IsCmdLineOption(CmdLineOption.EpNoDebug))
            {
                EpDebugModel DbgModel = new EpDebugModel();
                DbgModel.DisableDebugCmdLine();
            }
            else if (App.Current.CmdLine.IsCmdLineOption(CmdLineOption.EpDebug))
            {
                EpDebugModel DbgModel = new EpDebugModel();
                DbgModel.EnableDebug(SimpleDebug.StateType.MenuDebugEnabled, false);
            }
        }

        private void SetWizProdMode()
        {
            // A WizScan run returns before any wizard hook is attached.
            if (App.Current.CmdLine.IsCmdLineOption(CmdLineOption.WizScan))
                return;

            foreach (SdProdVersion prodVersion in RecognizedVersions)
            {
                if (prodVersion.VersionString.Equals(Version))
                {
                    break;
                }
            }
            // In wizard mode the handler is attached, the flag is saved for RestoreFromDb, and the
            // master UI is chosen for display.
            if (App.Current.CmdLine.IsCmdLineOption(CmdLineOption.IsWizard))
            {
                AppUi.Current.DisplayUiExt += new AppUi.DisplayUiExtEventHandler(Current_DisplayUiExt);
                DbVar.Set(Db, EpClientDisplayUiExt, true, new ObjectName());
                AppUi.Current.Displayed = AppUi.UiType.Master;
            }
        }

        private string GetOSVarDir(OsVarTbl.VarType type, string varName)
        {
            string dir = "";
            try
            {
                // Any exception from the OS variable lookup leaves the empty string as the result.
                dir = OsVarTbl.Get<string>(Db, type, varName);
            }
            catch (Exception) { }
            return dir;
        }

        /// <summary>
        /// This function is to get the value of directory from registry PathExpansionMap
        /// </summary>
        private string FromPathExpansionMap(string regValue, SystemView view)
        {
            string dir = string.Empty;
            try
            {
                // Reads the named value from the PathExpansionMap key; its expanded value may
                // still hold %NAME% tokens that refer to other entries of the same key.
                StRegValue objReg = StRegValue.CollectValueOf(Db,
                                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\Common Client\PathExpansionMap", regValue, view);
                dir = objReg.ExpandedValue;
                // Resolves one token per pass, but only when the string holds exactly two percent
                // signs. For example, %ROOT%\Logs yields %ROOT%, which is looked up as ROOT and
                // replaced, and the loop repeats if the replacement brings in new tokens. With a
                // single percent sign, the third search starts at 0 and finds the first one, so
                // the loop breaks; with three or more it also breaks, leaving the text unexpanded.
                while (dir.Contains("%"))
                {
                    string unmatchPart;
                    int indexfirstPer = 0;
                    int indexNextPer = 0;
                    int indexThirdPer = 0;
                    indexfirstPer = dir.IndexOf('%');
                    indexNextPer = dir.IndexOf('%', indexfirstPer + 1);
                    indexThirdPer = dir.IndexOf('%', indexNextPer + 1);
                    if (indexThirdPer == -1)
                    {
                        unmatchPart = dir.Substring(indexfirstPer, indexNextPer - indexfirstPer + 1);
                        objReg = StRegValue.CollectValueOf(Db,
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\Common Client\PathExpansionMap", unmatchPart.Trim( new char[] { '%' } ), view);
                        dir = dir.Replace(unmatchPart, objReg.ExpandedValue);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception) { }
            // After an exception, whatever dir held at that moment is returned.
            return dir;
        }

        private void SetInstallDirSrtsp32()
        {
            string InstallDirSrtsp32 = "";
            try
            {
                // Older releases take the SRTSP value under InstalledApps; other releases take the
                // INSTALLDIR entry, the same name that FindProduct maps through SetDir.
                if ((Local.MajorVersion == MajorVersion.SEP_EE_11_0) || (Local.MajorVersion == MajorVersion.SEP_SB_12_0))
                {
                    DirectoryInfo objDir = DirectoryInfo.LookupFromRegistryValue(Db,
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps", "SRTSP", SystemView.X86);
                    InstallDirSrtsp32 = objDir.NativePath;
                }
                else
                {
                    InstallDirSrtsp32 = FromPathExpansionMap("INSTALLDIR", SystemView.X86);
                }
            }
            catch (Exception) { }
            MapDir(SystemView.X86, InstallDirSrtsp32, "EPClient.Folder.InstallDirSrtsp32");
            Local.ConfigDir = InstallDirSrtsp32;
        }

        private void SetInstallDirSrtsp64()
        {
            string InstallDirSrtsp64 = "";
            try
            {
                // For the older releases the 32-bit and 64-bit variants read the same SRTSP value;
                // only the other releases use INSTALLDIR64.
                if ((Local.MajorVersion == MajorVersion.SEP_EE_11_0) || (Local.MajorVersion == MajorVersion.SEP_SB_12_0))
                {
                    DirectoryInfo objDir = DirectoryInfo.LookupFromRegistryValue(Db,
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\InstalledApps", "SRTSP", SystemView.X86);
                    InstallDirSrtsp64 = objDir.NativePath;
                }
                else
                {
                    InstallDirSrtsp64 = FromPathExpansionMap("INSTALLDIR64", SystemView.X86);
                }
            }
            catch (Exception) { }
            MapDir(SystemView.X86, InstallDirSrtsp64, "EPClient.Folder.InstallDirSrtsp64");
            Local.ConfigDir = InstallDirSrtsp64;
        }

    }
}
