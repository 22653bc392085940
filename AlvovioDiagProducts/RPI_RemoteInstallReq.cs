/*
 * Checks whether the machine meets the endpoint client's remote install requirements. The
 * constructor sets thresholds for the base RptSystemRequirements checks, and Run then adds tests
 * for cluster servers, terminal services mode and already installed client or console versions.
 * Run returns the base result unchanged, and Title turns the final Status into an Ok, Warning or
 * Error key.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class RPI_RemoteInstallReq : RptSystemRequirements
    {
        public RPI_RemoteInstallReq()
        {
            Name = "EPClient_ReportInstallReq";
            SetCategory = SdProdScanTbl.CategoryType.Repair;
            SetShortName = "EPClient";            //sets up the LT field
            
            LTPrefix = "EPClient_SysReq";
            // These values are consumed by base.Run. The recommended RAM values are not set here,
            // so they keep whatever default the base class gives them.
            DiskSpaceSystemMBRequired = 700;
            RamMB32bitRequired = 512;
            RamMB64bitRequired = 512;
            ResolutionRequired = "1024:768";
            IEMajorVersionRequired = 6;
        }

        public override string Title
        {
            get 
            {
                // Statuses other than Ok, Warning and Error fall through to the base title.
                switch (Status)
                {
                    case SdRptTbl.StatusType.Ok:
                        return ("EPClient_RemoteInstallReq_TitleOk_LT");

                    case SdRptTbl.StatusType.Warning:
                        return ("EPClient_RemoteInstallReq_TitleWarn_LT");

                    case SdRptTbl.StatusType.Error:
                        return ("EPClient_RemoteInstallReq_TitleError_LT");

                    default:
                        break;
                }
                return base.Title;
            }
        }

        public override SdCmdTbl.Status Run()
        {
            AddKb("EPClient_SysReq_KBTitle_LT", 0, "System requirements", "TECH163806");
            // retval comes only from the base checks; the tests added afterwards do not alter it.
            SdCmdTbl.Status retval = base.Run();

            // Additional reports: warnings, errors
            WarnIfClusterService();
            WarnIfTerminalServicesAppServer();
            ErrorIfConflictingClient();
            // Exceptions from this call are not caught, so they leave Run before
            // AddAdditionalReports runs.
            ErrorIfConflictingManager();
            AddAdditionalReports();

            return retval;
        }

        private void WarnIfClusterService()
        {
            try
            {
                SdSystem system = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
                // Matching is done on the lowercased name, so the capitalisation of the system
                // name does not matter; lookup failures add no test.
                if (system.Name.ToLowerInvariant().Contains("cluster server"))
                {
                    AddTest(new RptTestSingleCol("ClusterServer", SdRptTbl.StatusType.Warning, LTPrefix+"_Cluster_LT"));
                }
            }
            catch
            {
            }
        }

        private void WarnIfTerminalServicesAppServer()
        {
            try
            {
                TerminalServices terminalServices = DbVarClass<TerminalServices>.Lookup(Db, App.Current.ExecutionDir);
                // Disabled logins yield one Info test. With logins enabled, application-server
                // mode is the only Warning case.
                if (terminalServices.IsLoginEnabled) {
                    switch (terminalServices.Mode)
                    {
                        case TerminalServices.ModeType.AppServer:
                            AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Warning, LTPrefix + "_TermServ_AppServer_LT"));
                            break;
                        case TerminalServices.ModeType.Rdp:
                            AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Info, LTPrefix + "_TermServ_RDP_LT"));
                            break;
                        default:
                            AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Info, LTPrefix + "_TermServ_NA_LT"));
                            break;
                    }
                } else {
                    AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Info, LTPrefix + "_TermServ_Disabled_LT"));
                }
            }
            catch
            {
            }
        }

        private void ErrorIfConflictingClient()
        {
            try {
                SdProd product = SdProd.Lookup(Db, "EPClient");
                // Nothing is reported when the client is absent, and any exception from the lookup
                // or the comparison is swallowed.
                if (product.Status == SdProdTbl.ProductStatus.Installed)
                {
                    SdVersion currentVersion = new SdVersion(SdVersion.Type.Dotted, product.Version);
                    // Exactly 12.1 is not below the first limit and falls to the next comparison,
                    // where it ends as Installed.
                    if (currentVersion.CompareTo("12.1") == SdVersion.Result.LessThan) {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Info, BuildLT("ClientUpgrade", product.Name, product.Version)));
                    }
                    else if (currentVersion.CompareTo("12.2") == SdVersion.Result.LessThan)
                    {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Info, BuildLT("ClientInstalled", product.Name, product.Version)));
                    }
                    else
                    {
                        // Versions at or above 12.2 land here as a downgrade warning.
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Warning, BuildLT("ClientDowngrade", product.Name, product.Version)));
                    }
                }
            } catch
            {
            }
        }

        private void ErrorIfConflictingManager()
        {
                SdProd product = SdProd.Lookup(Db, "EPConsole");
                if (product.Status == SdProdTbl.ProductStatus.Installed)
                {
                    SdVersion currentVersion = new SdVersion(SdVersion.Type.Dotted, product.Version);
                    // Only a console version from 12.1 up to but not including 12.2 adds no test;
                    // lower or higher versions add the same MgrConflict warning. Nothing here is
                    // caught, so a failing lookup propagates to Run.
                    if (currentVersion.CompareTo("12.1") == SdVersion.Result.LessThan)
                    {
                        AddTest(new RptTestSingleCol("MgrInstalled", SdRptTbl.StatusType.Warning, BuildLT("MgrConflict", product.Name, product.Version, "EPClient_LT", "12.1")));
                    }
                    else if (currentVersion.CompareTo("12.2") == SdVersion.Result.LessThan)
                    {
                    }
                    else
                    {
                        AddTest(new RptTestSingleCol("MgrInstalled", SdRptTbl.StatusType.Warning, BuildLT("MgrConflict", product.Name, product.Version, "EPClient_LT", "12.1")));
                    }
                }
        }
        /// <summary>
        /// Joins a leading "| ", the fixed EPClient_SysReq_ text, the id and _LT, then each
        /// argument prefixed by "|". For example, BuildLT("MgrConflict", "Console", "11.0",
        /// "EPClient_LT", "12.1") yields "|
        /// EPClient_SysReq_MgrConflict_LT|Console|11.0|EPClient_LT|12.1".
        /// </summary>
        private string BuildLT(string id, params string[] args)
        {
            string rets = "| EPClient_SysReq_" + id + "_LT";
            foreach (string a in args) rets += "|" + a;
            return rets;
        }
    }
}
