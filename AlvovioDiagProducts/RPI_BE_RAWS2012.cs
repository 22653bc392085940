/*
 * Builds the install-requirements report for the remote agent. The constructor sets the disk, CPU,
 * RAM, resolution and .NET thresholds that the RptSystemRequirements base class checks, and unlike
 * the media server report it sets no browser version. Run runs the base checks and then adds a
 * knowledge-base link, a cluster warning, a terminal-services test and the additional reports. Run
 * returns only the base status. Each extra test swallows its own exceptions, so a failed lookup
 * just leaves that test out.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using System;

namespace Alvovio.Diag.Products
{
    public class RPI_BE_RAWS2012 : RptSystemRequirements
    {
        public RPI_BE_RAWS2012()
            : base()
        {
            this.Name = "BERA_ReportInstallReq";
            this.SetCategory = SdProdScanTbl.CategoryType.ProductsInstalled;
            this.SetShortName = "BE_RA";
            this.LTPrefix = "BERA_SysReq";

            // Sizes are in megabytes, and RAM here requires 512 MB instead of the media server's
            // 1024.
            DiskSpaceSystemMBRequired = 1440;
            DiskSpaceSystemMBRecommended = 2650;

            CpuSpeedMHzRequired = 233;
            // 32-bit
            RamMB32bitRequired = 512;
            RamMB32bitRecommended = 2048;

            // 64-bit
            RamMB64bitRequired = 512;
            RamMB64bitRecommended = 2048;

            // The resolution is written as width:height.
            ResolutionRequired = "1024:768";
            DotNetVersionRequired = "2.0";
        }

        public override SdCmdTbl.Status Run()
        {
            // The base checks run first, and their status is returned unchanged by the tests added
            // below.
            SdCmdTbl.Status retStatus = base.Run();
            AddKb("BE_RA_InstallReq_KBTitle_LT", 0, "System requirements", "TECH77971");
            WarnIfClusterService();
            WarnIfTerminalServicesAppServer();

            AddAdditionalReports();

            return retStatus;
        }

        private void WarnIfClusterService()
        {
            try
            {
                // Reads the system object stored in Db under the execution directory; if the
                // lookup throws, the catch below drops this test.
                SdSystem sysObj = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
                // The match ignores case and looks for the substring anywhere in the system name.
                if (sysObj.Name.ToLowerInvariant().Contains("cluster server"))
                {
                    AddTest(new RptTestSingleCol("ClusterServer", SdRptTbl.StatusType.Warning, LTPrefix + "_Cluster_LT"));
                }
            }
            catch
            { }
        }

        private void WarnIfTerminalServicesAppServer()
        {
            try
            {
                TerminalServices terminalServices = DbVarClass<TerminalServices>.Lookup(Db, App.Current.ExecutionDir);
                if (terminalServices.IsLoginEnabled)
                {
                    // Only Application mode is a Warning; RemoteDesktop and any other mode are
                    // recorded as Unknown with their own tags.
                    switch (terminalServices.Mode)
                    {
                        case TerminalServices.ModeType.Application:
                            this.AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Warning,
                                LTPrefix + "_TermServ_AppServer_LT"));
                            break;
                        case TerminalServices.ModeType.RemoteDesktop:
                            this.AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Unknown,
                                LTPrefix + "_TermServ_RDP_LT"));
                            break;
                        default:
                            this.AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Unknown,
                                LTPrefix + "_TermServ_NA_LT"));
                            break;
                    }
                }
                else
                {
                    // With logins disabled, the test is recorded as Unknown with the Disabled tag.
                    this.AddTest(new RptTestSingleCol("TermServ", SdRptTbl.StatusType.Unknown,
                        LTPrefix + "_TermServ_Disabled_LT"));
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Helper utility to build the language tags for the report
        /// </summary>
        /// <param name="id"> Language key which we are intersted in </param>
        /// <param name="args"> Arguments which are passed corresponding to the Language id </param>
        /// <returns> Language tag along with the parameters replaced in the tag </returns>
        private string BuildLT(string id, params string[] args)
        {
            // For example, BuildLT("Cpu", "233") returns "| BERemoteAgent_SysReq_Cpu_LT|233".
            string retVal = "| " + "BERemoteAgent_SysReq_" + id + "_LT";
            foreach (string str in args)
            {
                retVal += "|" + str;
            }

            return retVal;
        }
    }
}
