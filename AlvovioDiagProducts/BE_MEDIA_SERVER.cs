/*
 * Describes the Backup Exec media server product to the diagnostics framework: its names, its one
 * recognized version, its product XML file and how to detect it. FindProduct writes the product
 * variables, calls SetStatus to decide from the job engine service's image file whether the
 * product is installed and at what version, and only then calls WriteInstallDir to map Backup Exec
 * folders from registry values to named folder variables. Init subscribes a handler that loads a
 * Backup Exec UI extension for log scans. For an installed version of 13.0 or later, Init also
 * collects the Backup Exec registry key and reports non-default DIO settings as info pings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    #region BE_MEDIA_SERVER
    class BE_MEDIA_SERVER : ProductWrite, IPlugin
    {
        public const string ProductNameLong = "Alvovio Backup Exec Media Server";
        public const string ProductName = "BE_MS_LT";
        public const string ProductShortName = "BE_MS";

        public override string Name
        {
            get { return ProductName; }
            set { }
        }

        public override string ShortName
        {
            get { return ProductShortName; }
            set { }
        }

        public string _ProductNameLong
        {
            get { return ProductNameLong; }
            set { }
        }

        public override SdProdTbl.ProductType Type
        {
            get { return SdProdTbl.ProductType.Server; }
            set { }
        }

        public override bool IsDisplayed
        {
            get { return true; }
            set { }
        }
        protected override ICollection<SdProdVersion> RecognizedVersions
        {
            get
            {
                return new List<SdProdVersion>
                {
                    new SdProdVersion
                        (
                        ProductShortName,
                        "13.0",
                        ProductName,
                        SdProdVersionTbl.VersionStatus.Supported
                        )
                             
                };
            }
        }

        public override List<string> ProductFileXml
        {
            get
            {
                return new List<string> { "Product_Media_Server.xml" };
            }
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
            get { return new ObjectName(this); }
            set { }
        }
        #region IPlugin members

        /// <summary>
        /// Each constructed instance adds its own handler to the shared AppUi.Current event. The
        /// ping check below reads Status and Version, which SetStatus assigns in this class.
        /// </summary>
        public void Init(ObjectName source)
        {
            InitProduct();
            AppUi.Current.DisplayUiExt += new AppUi.DisplayUiExtEventHandler(BE_DisplayUiExt);
            // The && chain short-circuits from left to right, so GetBEKeys collects the registry
            // only for an installed product whose Version compares at or above 13.0. For example,
            // 13.0.5204 passes, while 12.5.2213 stops before any registry work. Any collection
            // status other than Error allows the ping.
            if(this.Status==SdProdTbl.ProductStatus.Installed && SdVersion.IsResultGreaterThanOrEqual(new SdVersion(SdVersion.Type.Dotted, this.Version).CompareTo("13.0")) && this.GetBEKeys()!=SdCmdTbl.Status.Error)
            {
                    SendDIO_CEDPing();            
            }
        }
        #endregion
        /// <summary>
        /// Requests one direct collection of the Backup Exec for Windows key, with all its subkeys
        /// and values, from the all-users view, with this product as source. It returns the command
        /// status, which Init only compares with Error.
        /// </summary>
        internal SdCmdTbl.Status GetBEKeys()
        {
            ScRegKeys reg = new ScRegKeys();
            ScRegKey key = new ScRegKey();
            key.ExpandBy = Expand.By.Manual;
            key.Key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Backup Exec For Windows";
            key.Collect = ScRegKey.CollectType.SubkeysAndValues;
            key.SystemView = SystemView.AllUsers;
            reg.Keys.Add(key);
            reg.DirectCmd(new ObjectName(this), Name, null);
            return reg.CmdStatus;


        }
        /// <summary>
        /// Looks up DioDrivers, DioLogAll and DioAllLto under the adamm subkey through Db. It sends
        /// one Info ping for each value that differs from its expected text, which is 2, 0 and 1 in
        /// that order. For example, DioLogAll set to 1 yields a ping saying it is enabled and set
        /// to 1, while DioDrivers 2 and DioAllLto 1 stay silent.
        /// </summary>
        internal void SendDIO_CEDPing()
        {
            try
            {
                // All three lookups run before any comparison, so an exception from any one of
                // them reaches the empty catch and suppresses every ping.
                StRegValue bret = StRegValue.LookupByPath(Db, "HKLM\\SOFTWARE\\Alvovio\\Backup Exec for Windows\\adamm", "DioDrivers", SystemView.AllUsers);
                String DioDriverValue = bret.Value;
                bret = StRegValue.LookupByPath(Db, "HKLM\\SOFTWARE\\Alvovio\\Backup Exec for Windows\\adamm", "DioLogAll", SystemView.AllUsers);
                String DioLogAllValue = bret.Value;;
                bret = StRegValue.LookupByPath(Db, "HKLM\\SOFTWARE\\Alvovio\\Backup Exec for Windows\\adamm", "DioAllLto", SystemView.AllUsers);
                String DioAllLtoValue = bret.Value;
                if (DioDriverValue != "2")
                {
                    TestStatus.SendPing(SdRptTbl.StatusType.Info, ProductShortName, "DioDrivers", String.Format(@"DioDrivers is not default value of ""2"". Set to : {0}", DioDriverValue));
                }
                if (DioLogAllValue != "0")
                {
                    TestStatus.SendPing(SdRptTbl.StatusType.Info, ProductShortName, "DioLogAll", String.Format(@"DioLogAll is enabled. Default value ""0"" Set to : {0}", DioLogAllValue));
                }
                if (DioAllLtoValue != "1")
                {
                    TestStatus.SendPing(SdRptTbl.StatusType.Info, ProductShortName, "DioAllLto", String.Format(@"DioAllLto is not default value of ""1"". Set to : {0}", DioAllLtoValue));
                }
            }
            catch (Exception)
            {
                    
            }

        }

        #region FindProduct

        /// <summary>
        /// The product variable and the DbVar entry are written before detection, so they exist
        /// whether or not the product turns out to be installed. Folder mapping follows only when
        /// the status is Installed.
        /// </summary>
        public override void FindProduct()
        {
            new SdProdVar(ShortName, ShortName,
                SdProdVarTbl.ValueType.Directory, _ProductNameLong).Write(Db);

            DbVar.Set<string>(Db, ShortName, _ProductNameLong, new ObjectName(this));

            if (SetStatus() == SdProdTbl.ProductStatus.Installed)
            {
                WriteInstallDir();
            }
        }


        private SdProdTbl.ProductStatus SetStatus()
        {
            // Resetting first means that a missing service value, an absent image file or a caught
            // exception leaves the status NotPresent. In those cases Version keeps its previous
            // value.
            this.Status = SdProdTbl.ProductStatus.NotPresent;


            try
            {
                // The product counts as installed only if the file named by the
                // BackupExecJobEngine service's ImagePath value is present.
                FileInfo fi = FileInfo.LookupFromRegistryValue(Db, 
                "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\services\\BackupExecJobEngine",
                  "ImagePath",
                  SystemView.AllUsers);

                if (FileInfo.IsPresent(fi))
                {
                    this.Status = SdProdTbl.ProductStatus.Installed;
                    this.Version = fi.Version.Version;
                }

            }
            catch (Exception) { }

            return this.Status;
        }

        private void WriteInstallDir()
        {
            // The trimmed Version becomes both the InPathVersion variable and a subkey name in the
            // Install registry path below.
            string VerPath = SdVersion.TrimVersion(this.Version, 1);

            new SdProdVar(
            ShortName,
                ShortName + ".InPathVersion",
                SdProdVarTbl.ValueType.Directory, VerPath).Write(Db);

            string Install = "";
            string Debug = "";
            string DataPath = "";
            string CatalogPath = "";
            string JobLogsPath = "";
            string PddeEtcPath = "";

            #region get B2D/dir locations
            // One try block covers all six lookups in order, so the first lookup that throws skips
            // the rest. For example, a failure on the Debug key keeps Install but leaves the other
            // five paths empty. MapDir still runs for every name.
            try
            {
                DirectoryInfo di = DirectoryInfo.LookupFromRegistryValue(Db,
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\" + VerPath + @"\Install",
                    "Path",
                    SystemView.AllUsers);
                Install = di.NativePath;


                di = DirectoryInfo.LookupFromRegistryValue(Db,
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\Debug",
                    "Path",
                    SystemView.AllUsers);
                Debug = di.NativePath;

                di = DirectoryInfo.LookupFromRegistryValue(Db,
                     @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\Engine\Misc",
                     "Data Path",
                     SystemView.AllUsers);
                DataPath = di.NativePath;

                di = DirectoryInfo.LookupFromRegistryValue(Db,
                     @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\Engine\Misc",
                     "Catalog Path",
                     SystemView.AllUsers);
                CatalogPath = di.NativePath;

                di = DirectoryInfo.LookupFromRegistryValue(Db,
                     @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\Engine\Misc",
                     "Job Log Path",
                     SystemView.AllUsers);
                JobLogsPath = di.NativePath;

                di = DirectoryInfo.LookupFromRegistryValue(Db,
                     @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\PureDisk\Agent",
                     "EtcPath",
                     SystemView.AllUsers);
                PddeEtcPath = di.NativePath;
            }
            catch (Exception e)
            {
                e.ToString();
            }
            #endregion

            MapDir(SystemView.AllUsers, Install, "BE_MS.Folder.Install");
            // Install is mapped twice: once under this product's own name and once under the
            // shared BE name that the remote agent also maps.
            MapDir(SystemView.AllUsers, Install, "BE.Folder.Install");     
            MapDir(SystemView.AllUsers, Debug, "BE.Folder.Debug");
            MapDir(SystemView.AllUsers, DataPath, "BE.Folder.Data");
            MapDir(SystemView.AllUsers, CatalogPath, "BE.Folder.Catalog");
            MapDir(SystemView.AllUsers, JobLogsPath, "BE.Folder.JobLogs");
            // The SEP exceptions report refers to this variable as %BE.Folder.PDDE% when it builds
            // the dedup folder entry.
            MapDir(SystemView.AllUsers, PddeEtcPath, "BE.Folder.PDDE");
         }
         #endregion
        
        #region AppUi

        /// <summary>
        /// The handler acts only when BE_MS is among the selected products and the Log category is
        /// checked for the scan.
        /// </summary>
        private void BE_DisplayUiExt(AppUi.DotNet dotNet, UiProductScans uiProductScan)
        {
            if (AppUi.Current.SelectedProductsShortName.Contains(ProductShortName) &&
                uiProductScan.Checked.Contains(SdProdScanTbl.CategoryType.Log))
            {
                // Only Load_2_0 loads the BackupExecUi3 type from BackupExecUi3.dll, passing this
                // product and the scan, and load failures are swallowed. Load_1_1 and any other
                // value do nothing.
                switch (dotNet)
                {
                    case AppUi.DotNet.Load_1_1:
                        break;

                    case AppUi.DotNet.Load_2_0:
                        try
                        {
                            ScanUiExt.Load("BackupExecUi3.dll",
                                          "Alvovio.Diag.Products.BackupExecUi3",
                                          this,
                                          uiProductScan);
                        }
                        catch (Exception) { }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
   }
    #endregion
   
}
