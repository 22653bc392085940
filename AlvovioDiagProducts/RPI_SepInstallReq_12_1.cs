/*
 * Reports whether the machine meets the endpoint client's install requirements, using base-class
 * checks configured with fixed thresholds and then extra tests. Run adds a knowledge-base link and
 * keeps the status from the base run. It then appends warning or info rows for cluster servers,
 * terminal services, and installed client and console versions. The title string is chosen from
 * the report status.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class RPI_SepInstallReq_12_1 : RptSystemRequirements
    {
        public override string Title
        {
            get
            {
                // Maps each of the three report statuses to its own title string; any other status
                // falls back to the base title.
                switch (Status)
                {
                    case SdRptTbl.StatusType.Ok:
                        return "EPClient_SysReq_TitleOk_LT";
                            case SdRptTbl.StatusType.Warning:
                        return "EPClient_SysReq_TitleWarn_LT";
                            case SdRptTbl.StatusType.Error:
                        return "EPClient_SysReq_TitleError_LT";
                    default:
                        return base.Title;
                }
            }
        }

        public RPI_SepInstallReq_12_1()
        {
            Name = "EPClient_ReportInstallReq";
            SetCategory = SdProdScanTbl.CategoryType.Protection;
            SetShortName = "EPClient";
            LTPrefix = "EPClient_SysReq";
            // Thresholds for the base requirements run: 700 MB of system disk, 512 MB RAM on both
            // 32- and 64-bit systems, a 1024x768 resolution and an IEMajorVersionRequired of 6.
            DiskSpaceSystemMBRequired = 700;
            RamMB32bitRequired = 512;
            RamMB64bitRequired = 512;
            ResolutionRequired = "1024:768";
            IEMajorVersionRequired = 6;        
   }

        public override SdCmdTbl.Status Run()
        {
            AddKb ("EPClient_SysReq_KBTitle_LT", 0, "System requirements", "TECH163806");
            
            // The returned status comes from the base checks only; the tests added by the calls
            // below are not folded into it.
            SdCmdTbl.Status _status = base.Run();
            WarnIfClusterService();
            WarnIfTerminalServicesAppServer();
            ErrorIfConflictingClient();
            ErrorIfConflictingManager();
            AddAdditionalReports ();
            return _status;
        }

        /// <summary>
        /// Adds a warning when the lower-cased system name contains "cluster server"; a failing
        /// lookup is swallowed and adds nothing.
        /// </summary>
        void WarnIfClusterService()
        {
            try
            {
                SdSystem _sys = Os.SdSystem.Lookup(Db, App.Current.ExecutionDir);
                
                if (_sys.Name.ToLowerInvariant().Contains("cluster server"))
                {
                    AddTest (new RptTestSingleCol ("ClusterServer", SdRptTbl.StatusType.Warning, LTPrefix + "_Cluster_LT"));
                }
            }
            catch {}
        }

        void WarnIfTerminalServicesAppServer()
        {
            try
            {
                TerminalServices _ts = Os.TerminalServices.Lookup (Db, App.Current.ExecutionDir);

                // With logins enabled the mode picks the row: app-server mode is a warning, while
                // remote and any other mode are info. Disabled logins give an info row too, and a
                // lookup error skips the test entirely.
                if (_ts.IsLoginEnabled)
                {
                    switch (_ts.Mode)
                    {
                        case TerminalServices.ModeType.AppServer:
                            AddTest (new RptTestSingleCol ("TermServ", SdRptTbl.StatusType.Warning, LTPrefix + "_TermServ_AppServer_LT"));
                            break;
                        case TerminalServices.ModeType.Remote:
                            AddTest (new RptTestSingleCol ("TermServ", SdRptTbl.StatusType.Info, LTPrefix + "_TermServ_RDP_LT"));
                            break;
                        default:
                            AddTest (new RptTestSingleCol ("TermServ", SdRptTbl.StatusType.Info, LTPrefix + "_TermServ_NA_LT"));
                            break;
                    }
                }
                else
                {
                    AddTest (new RptTestSingleCol ("TermServ", SdRptTbl.StatusType.Info, LTPrefix + "_TermServ_Disabled_LT"));
                }
            }
            catch {} 
        }

        /// <summary>
        /// Sorts an installed client into three cases by CompareTo: lesser than 12.1 is an upgrade
        /// (info), not lesser than 12.1 but lesser than 12.2 is the same release (info), and
        /// anything else is a downgrade (warning). Lookup or compare errors add nothing.
        /// </summary>
        void ErrorIfConflictingClient()
        {
            try
            {
                SdProd _client = Tables.SdProd.Lookup(Db, "EPClient");
                
                if (_client.Status == SdProdTbl.ProductStatus.Installed)
                {
                    SdVersion _installedVersion = new SdVersion(SdVersion.Type.Special, _client.Version);
                    
                    if (_installedVersion.CompareTo("12.1") == SdVersion.Result.Lesser)
                    {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Info, BuildLT("ClientUpgrade",  _client.Name, _client.Version)));
                    }
                    else if (_installedVersion.CompareTo("12.2") == SdVersion.Result.Lesser)
                    {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Info, BuildLT("ClientInstalled",  _client.Name, _client.Version)));
                    }
                    else
                    {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Warning, BuildLT("ClientDowngrade",  _client.Name, _client.Version)));
                    }
                }
            }
            catch {}
        }

        void ErrorIfConflictingManager()
        {
            SdProd _mgr = Tables.SdProd.Lookup(Db, "EPConsole");
            
            if (_mgr.Status == SdProdTbl.ProductStatus.Installed)
            {
                SdVersion _installedVersion = new SdVersion(SdVersion.Type.Special, _mgr.Version);
                
                // Only a console that is not lesser than 12.1 and is lesser than 12.2 passes
                // silently; older or newer versions get the same conflict warning naming the
                // client and 12.1.
                if (_installedVersion.CompareTo("12.1") == SdVersion.Result.Lesser)
                {
                    AddTest(new RptTestSingleCol("MgrInstalled", SdRptTbl.StatusType.Warning, BuildLT("MgrConflict", _mgr.Name, _mgr.Version, "EPClient_LT", "12.1")));
                }
                else if (_installedVersion.CompareTo("12.2") != SdVersion.Result.Lesser)
                {
                    AddTest(new RptTestSingleCol("MgrInstalled", SdRptTbl.StatusType.Warning, BuildLT("MgrConflict", _mgr.Name, _mgr.Version, "EPClient_LT", "12.1")));
                }
            }
        }

        /// <summary>
        /// Builds a pipe-separated text id with the prefix followed by each argument in order:
        /// BuildLT("ClientUpgrade", "Name", "11.0") yields "|
        /// EPClient_SysReq_ClientUpgrade_LT|Name|11.0".
        /// </summary>
        private string BuildLT(string id, params string[] args)
        {
            string _output = "| EPClient_SysReq_" + id + "_LT";
            foreach (string _arg in args)
            {
                _output += "|" + _arg; 
            }
            return _output;
        }
    }
}
