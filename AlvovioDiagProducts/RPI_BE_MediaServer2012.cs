/*
 * Builds the install-requirements report for the media server. The constructor sets the thresholds
 * that the RptSystemRequirements base class checks, and Run runs those checks first. Run then adds
 * a knowledge-base link, a cluster warning and a terminal-services test, and finishes with the
 * additional reports. Run returns the status from the base checks, so the tests added afterward do
 * not change it. Each extra test swallows its own exceptions, so a failed lookup only leaves that
 * test out.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using System;

namespace Alvovio.Diag.Products
{
    public class RPI_BE_MediaServer2012 : RptSystemRequirements
    {
        public RPI_BE_MediaServer2012() : base()
        {
            Name = "BEMS_ReportInstallReq";
            this.SetCategory = SdProdScanTbl.CategoryType.ProductsInstalled;
            this.SetShortName = "BE_MS";
            this.LTPrefix = "BEMS_SysReq";

            // Sizes are in megabytes, and the required value is lower than the recommended one.
            DiskSpaceSystemMBRequired = 1440;
            DiskSpaceSystemMBRecommended = 2650;

            CpuSpeedMHzRequired = 233;

            // 32-bit
            RamMB32bitRequired = 1024;
            RamMB32bitRecommended = 2048;

            // 64-bit
            RamMB64bitRequired = 1024;
            RamMB64bitRecommended = 2048;

            // The resolution is written as width:height.
            ResolutionRequired = "1024:768";
            DotNetVersionRequired = "2.0";
            IEMajorVersionRequired = 7;
        }

        public override SdCmdTbl.Status Run()
        {
            // The base checks run before the extra tests are added, and their status is the one
            // returned.
            SdCmdTbl.Status retStatus = base.Run();
            AddKb("BE_MS_InstallReq_KBTitle_LT", 0, "System requirements", "TECH77971");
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
                // Lower-cases the name and looks for the substring, so "Windows Cluster Server"
                // and "CLUSTER SERVER" both produce the warning.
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
            // For example, BuildLT("Ram", "512", "1024") returns "|
            // BEMediaServer_SysReq_Ram_LT|512|1024", with a space only after the leading bar.
            string retVal = "| " + "BEMediaServer_SysReq_" + id + "_LT";
            foreach (string str in args)
            {
                retVal += "|" + str;
            }

            return retVal;
        }
    }
}
