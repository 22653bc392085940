/*
 * Describes the Backup Exec remote agent product with the same structure as the media server
 * product, but it detects installation through the BackupExecAgentAccelerator service. FindProduct
 * writes the product variables, calls SetStatus to set the status and version, and maps the shared
 * Backup Exec folders only when the product is installed. Init registers the same kind of log-scan
 * UI extension handler, keyed to BE_RA, and sends no DIO pings.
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
    #region BE_REMOTE_AGENT
    class BE_REMOTE_AGENT : ProductWrite, IPlugin
    {
        public const string ProductNameLong = "Alvovio Backup Exec Remote Agent";
        public const string ProductName = "BE_RA_LT";
        public const string ProductShortName = "BE_RA";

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
                return new List<string> { "Product_Remote_Agent.xml" };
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
        /// Unlike the media server, the UI handler is subscribed before InitProduct runs, and no
        /// registry collection or ping follows.
        /// </summary>
        public void Init(ObjectName source)
        {
            AppUi.Current.DisplayUiExt += new AppUi.DisplayUiExtEventHandler(BE_DisplayUiExt);
            InitProduct();
        }
        #endregion


        #region FindProduct

        /// <summary>
        /// The long name is written as both the product variable and a DbVar entry before
        /// detection, so both exist even when the agent is not installed.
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
            // Resetting first means that a failed lookup or a caught exception reports NotPresent
            // rather than a stale status.
            this.Status = SdProdTbl.ProductStatus.NotPresent;


            try
            {
                // Presence of the file that the BackupExecAgentAccelerator service's ImagePath
                // points to decides installation, and that file's version becomes Version.
                FileInfo fi = FileInfo.LookupFromRegistryValue(Db, 
                "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\services\\BackupExecAgentAccelerator",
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
            // The trimmed version is stored as BE_RA.InPathVersion and names the versioned subkey
            // holding the Install path.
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
            // The lookups run in sequence inside one try block. The first one that throws leaves
            // it and every later path empty, and that exception is swallowed without logging.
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
            catch (Exception) { }
            #endregion

            // These mappings use the DotNet32 and WindowsInstaller views, where the media server
            // maps the same BE folder names under AllUsers. Empty paths from failed lookups are
            // still passed to MapDir.
            MapDir(SystemView.DotNet32, Install, "BE_RA.Folder.Install");
            MapDir(SystemView.WindowsInstaller, Install, "BE.Folder.Install");     
            MapDir(SystemView.WindowsInstaller, Debug, "BE.Folder.Debug");
            MapDir(SystemView.WindowsInstaller, DataPath, "BE.Folder.Data");
            MapDir(SystemView.WindowsInstaller, CatalogPath, "BE.Folder.Catalog");
            MapDir(SystemView.WindowsInstaller, JobLogsPath, "BE.Folder.JobLogs");
            MapDir(SystemView.WindowsInstaller, PddeEtcPath, "BE.Folder.PDDE");
        }

        #endregion
        
     #region AppUi

        /// <summary>
        /// The handler runs only when BE_RA is a selected product and the Log category is checked.
        /// If both Backup Exec products are selected, each instance's handler calls ScanUiExt.Load.
        /// </summary>
        private void BE_DisplayUiExt(AppUi.DotNet dotNet, UiProductScans uiProductScan)
        {
            if (AppUi.Current.SelectedProductsShortName.Contains(ProductShortName) &&
                uiProductScan.Checked.Contains(SdProdScanTbl.CategoryType.Log))
            {
                switch (dotNet)
                {
                    case AppUi.DotNet.Load_1_1:
                        break;

                    // Only the 2.0 case loads BackupExecUi3 with this product and the scan, and
                    // any failure is ignored.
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
