/*
 * Defines the installation requirements report for the SSR product. The constructor fixes its
 * name, category and text prefix, and the disk, CPU, RAM, resolution and .NET thresholds. Run adds
 * product-specific checks after the base report. The cluster and terminal services checks each
 * look up a stored system object and add a single-column test, and they add nothing if the lookup
 * or check throws.
 */
using System;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;


namespace Alvovio.Diag.Products {
    public class RPI_SSRInstallReq_2011 : RptSystemRequirements {

        public RPI_SSRInstallReq_2011() {
            Name = "SSR_ReportInstallReq";
            SetCategory = SdProdScanTbl.CategoryType.SystemRequirements;
            SetShortName = SSRProduct.ProductShortName;
            LTPrefix = "SSR_SysReq";

            DiskSpaceSystemMBRequired = 430;
            DiskSpaceSystemMBRecommended = 710;
            CpuSpeedMHzRequired = 233;
            RamMB32bitRequired = 512;
            RamMB32bitRecommended = 1024;
            RamMB64bitRequired = 512;
            RamMB64bitRecommended = 1024;
            ResolutionRequired = "1024:768";
            DotNetVersionRequired = "2.0";
        }

        public override SdCmdTbl.Status Run() {
            // The base status is captured before the extra tests are added and is returned
            // unchanged, so those tests do not alter it.
            SdCmdTbl.Status status = base.Run();

            AddKb("SSR_LatestVersion_KBTitle_LT", 0, "System requirements", "TECH129350");

            WarnIfClusterService();
            WarnIfTerminalServicesAppServer();

            AddAdditionalReports();

            return status;
        }

        private void WarnIfClusterService() {
            try {
                SdSystem sys = DbVarClass<SdSystem>.Lookup( Db, App.Current.ExecutionDir );
                // Case-insensitive substring match, so a system name such as "Windows Cluster
                // Server Edition" triggers the warning.
                if( sys.Name.ToLowerInvariant().Contains( "cluster server" ) )
                {
                    AddTest( new RptTestSingleCol( "ClusterServer", SdRptTbl.StatusType.Warning, LTPrefix+"_Cluster_LT") );
                }
            } catch { }
        }
        private void WarnIfTerminalServicesAppServer() {
            try {
                TerminalServices ts = DbVarClass<TerminalServices>.Lookup( Db, App.Current.ExecutionDir );
                // The mode is only examined when login is enabled: Application gives a Warning,
                // while Remote and any other mode give Info. Disabled login gives Info.
                if( ts.IsLoginEnabled ) {
                    if( ts.Mode == TerminalServices.ModeType.Application )
                        AddTest( new RptTestSingleCol( "TermServ", SdRptTbl.StatusType.Warning, LTPrefix+"_TermServ_AppServer_LT") );
                    else if( ts.Mode == TerminalServices.ModeType.Remote )
                        AddTest( new RptTestSingleCol( "TermServ", SdRptTbl.StatusType.Info, LTPrefix+"_TermServ_RDP_LT") );
                    else
                        AddTest( new RptTestSingleCol( "TermServ", SdRptTbl.StatusType.Info, LTPrefix+"_TermServ_NA_LT") );
                } else {
                    AddTest( new RptTestSingleCol( "TermServ", SdRptTbl.StatusType.Info, LTPrefix+"_TermServ_Disabled_LT") );
                }
            } catch { }
        }

        private string BuildLT(string id, params string[] args) {
            // For example, BuildLT("Ram", "512", "1024") returns "|
            // SSRClient_SysReq_Ram_LT|512|1024".
            string s = "| SSRClient_SysReq_" + id + "_LT";
            foreach( var arg in args ) {
                s += "|" + arg;
            }
            return s;
        }
    } // class RPI_SSRInstallReq_2011
} // Ns Alvovio.Diag.Products
