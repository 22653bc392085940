/*
 * Checks whether the machine meets the endpoint client's local install requirements. The
 * constructor sets the disk, memory, resolution and browser thresholds that the base
 * RptSystemRequirements.Run evaluates. Run then appends extra tests for cluster servers, terminal
 * services mode and installed client or console versions before calling AddAdditionalReports.
 * Title maps the resulting Status to one of three keys.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class RPI_LocalInstallReq : RptSystemRequirements
    {
        public RPI_LocalInstallReq()
        {
            Name = "EPClient_ReportInstallReq";
            SetCategory = SdProdScanTbl.CategoryType.Repair;
            SetShortName = "EPClient";            //sets up the LT field
            
            LTPrefix = "EPClient_SysReq";
            // These thresholds are read by the base class when Run calls base.Run, so they must be
            // set here before Run executes.
            DiskSpaceSystemMBRequired = 850;
            RamMB32bitRequired = 512;
            RamMB64bitRequired = 512;
            RamMB32bitRecommended = 1024;
            RamMB64bitRecommended = 1024;
            ResolutionRequired = "800:600";
            IEMajorVersionRequired = 6;
        }

        public override string Title
        {
            get 
            {
                // Only Ok, Warning and Error have their own keys; any other Status uses the base
                // class title.
                switch (Status)
                {
                    case SdRptTbl.StatusType.Ok:
                        return ("EPClient_LocalInstallReq_TitleOk_LT");

                    case SdRptTbl.StatusType.Warning:
                        return ("EPClient_LocalInstallReq_TitleWarn_LT");

                    case SdRptTbl.StatusType.Error:
                        return ("EPClient_LocalInstallReq_TitleError_LT");

                    default:
                        break;
                }
                return base.Title;
            }
        }

        public override SdCmdTbl.Status Run()
        {
            AddKb("EPClient_SysReq_KBTitle_LT", 0, "System requirements", "TECH163806");
            // The base result is what Run returns; the extra checks below only add tests and never
            // change it.
            SdCmdTbl.Status retval = base.Run();

            // Additional reports: warnings, errors
            WarnIfClusterService();
            WarnIfTerminalServicesAppServer();
            ErrorIfConflictingClient();
            // Unlike the other checks, ErrorIfConflictingManager catches nothing, so an exception
            // there ends Run before AddAdditionalReports is reached.
            ErrorIfConflictingManager();
            AddAdditionalReports();

            return retval;
        }

        private void WarnIfClusterService()
        {
            try
            {
                SdSystem system = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
                // Lowercasing first makes the match case-insensitive. Any exception from the
                // lookup, or a null Name, is swallowed and adds no test.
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
                // When logins are disabled, a single Info test is added. When they are enabled,
                // only application-server mode is a Warning, and RDP or any other mode is Info.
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
                // A client that is not installed adds no test; exceptions from the lookup or the
                // version parsing are swallowed.
                if (product.Status == SdProdTbl.ProductStatus.Installed)
                {
                    SdVersion currentVersion = new SdVersion(SdVersion.Type.Dotted, product.Version);
                    // Below 12.1 is an upgrade, 12.1.x is installed, and 12.2 or newer gets a
                    // downgrade warning.
                    if (currentVersion.CompareTo("12.1") == SdVersion.Result.LessThan) {
                        // For example, 12.0.5 gives ClientUpgrade, 12.1.3 gives ClientInstalled
                        // and 12.2 or later gives ClientDowngrade, each carrying the product name
                        // and version as arguments.
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Info, BuildLT("ClientUpgrade", product.Name, product.Version)));
                    }
                    else if (currentVersion.CompareTo("12.2") == SdVersion.Result.LessThan)
                    {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Info, BuildLT("ClientInstalled", product.Name, product.Version)));
                    }
                    else
                    {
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
                    // Only a manager in the 12.1.x range adds no warning.
                    if (currentVersion.CompareTo("12.1") == SdVersion.Result.LessThan)
                    {
                        // Both outer branches add the same MgrConflict warning, passing the
                        // console's name and version plus the EPClient_LT key and 12.1 as further
                        // arguments.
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
        /// Builds a key string from a leading "| ", the fixed EPClient_SysReq_ prefix (not
        /// LTPrefix), the id and the _LT suffix, then appends each argument after a "|". For
        /// example, BuildLT("ClientInstalled", "Client", "12.1.3") gives "|
        /// EPClient_SysReq_ClientInstalled_LT|Client|12.1.3". With no arguments, only the key part
        /// is returned.
        /// </summary>
        private string BuildLT(string id, params string[] args)
        {
            string rets = "| EPClient_SysReq_" + id + "_LT";
            foreach (string a in args) rets += "|" + a;
            return rets;
        }
    }
}
