/*********************************************

This is a restore bad pointer that checks for 
SAVS vss provider install.  Sometimes the install 
of SGe will fail to install the provider and also 
provides no alerting.

**********************************************/
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;


namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Checks whether a provider whose Id equals SetVSSProviderGUID appears among the provider rows
    /// in Db. It adds a table of every provider and one summary line to the report.
    /// </summary>
    public class RBP_VSSProviderInst : ParameterizedReporter
    {
        #region RBP_VSSProviderInstall
        public RBP_VSSProviderInst()
        {
        }

        /// <summary>
        /// ShortName is the product the script names in SetShortName, "Unknown" when it names none.
        /// </summary>
        private string _shortname = "Unknown";
        private string RptGuid = "RBP_VSSProviderInstall";
        private string RptOK = "MsftOs_RBP_VSSProviderInstall_OK_LT";
        private string RptError = "MsftOs_RBP_VSSProviderInstall_Error_LT";
        private string RptInternalError = "MsftOs_RBP_VSSProviderInstall_InternalError_LT";
        /// <summary>
        /// This is set through SetVSSProviderGUID before Run and compared case-insensitively
        /// against each provider Id.
        /// </summary>
        private string VSSProviderGUID = "";

        public override string ShortName
        {
            get { return string.IsNullOrEmpty(SetShortName) ? _shortname : SetShortName; }
        }

        #endregion
        
        #region Properties
        public override string Overview
        {
            // Both Overview and Title are resource keys built from LTPrefix, so a prefix of "X"
            // gives "X_Overview_LT" and "X_Title_LT".
            get { return LTPrefix + "_Overview_LT"; }
        }
        public override string Problem
        {
            get
            {
                return string.Empty;
            }
        }
        public override string Title
        {
            get { return LTPrefix + "_Title_LT"; }
        }
        protected override string ReportName
        {
            get { return "RBP_VSSProviderInstall"; }
        }

        /// <summary>
        /// GUID of SAV provider
        /// </summary>
        public string SetVSSProviderGUID
        {
            get { return VSSProviderGUID; }
            set { VSSProviderGUID = value; }
        }
        
        private List<VSSProviders> VSSProviderList;
        private RptTest VSSErrorTest_RPT;
        #endregion

        #region Base Reporter
        /// <summary>
        /// Does the Report
        /// </summary>
        override public SdCmdTbl.Status Run()
        {
            //Don't run the report if the Client is Windows XP 64
            SdSystem intSys = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
            // On 64-bit XP the report is marked Not_Applicable and returns Success without adding
            // any test.
            if (intSys.OsType == SdOs.OsType.WinXp_64)
            {
                Status = SdRptTbl.StatusType.Not_Applicable;
                return SdCmdTbl.Status.Success;
            }
            SdRptTbl.StatusType ResultStatus = SdRptTbl.StatusType.Pass;
            try
            {
                // A found provider maps to Pass, a missing one to Warning, and an exception to
                // Error.
                if (IsVSSProviderInstalled())
                {
                    ResultStatus = SdRptTbl.StatusType.Pass;
                }
                else
                {
                    ResultStatus = SdRptTbl.StatusType.Warning;
                }
            }
            catch(Exception ex)
            {
                this.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, ex.StackTrace));
                ResultStatus = SdRptTbl.StatusType.Error;
                VSSErrorTest_RPT = new RptTestSingleCol(RptGuid, ResultStatus, RptInternalError);
            }
            // VSSErrorTest_RPT holds the provider table that IsVSSProviderInstalled stored, or the
            // internal-error test when the catch replaced it. It is added before the summary line.
            this.AddTest(VSSErrorTest_RPT);
            // Only Warning takes the RptError line. Every other status, Error included, adds the
            // RptOK line carrying that status.
            if (ResultStatus == SdRptTbl.StatusType.Warning)
            {
                //Provider is not installed
                this.AddTest(new RptTestSingleCol(RptGuid, ResultStatus, RptError));
            }
            else
            {
                //Provider is installed
                this.AddTest(new RptTestSingleCol(RptGuid, ResultStatus, RptOK));
            }
            // A missing provider (Warning) still returns Success, and only Error maps to Failure.
            if (ResultStatus == SdRptTbl.StatusType.Error)
            {
                return SdCmdTbl.Status.Failure;
            }
            else
            {
                return SdCmdTbl.Status.Success;
            }
        }

        /// <summary>
        /// Loads all provider rows, lists every one in a four-column table, and returns true if any
        /// Id matches ignoring case. The loop does not stop at the first match, so the table always
        /// shows all providers. The list and the table are left in fields for Run to use.
        /// </summary>
        private bool IsVSSProviderInstalled()
        {
            bool isProviderInstalled = false;
            //Get the the list of providers
            VSSProviderList = new List<VSSProviders>(TableRow<VSSProviders, VSSProvidersTbl>.LookupList(Db));

            // The table title is the Title resource key derived from LTPrefix.
            RptTestMultipleCol ReportData = new RptTestMultipleCol(RptGuid, Title,
                                new List<TestColHeader>{new TestColHeader("VSSProviderName_LTH", 0),
                                                        new TestColHeader("VSSProviderID_LTH", 0),
                                                        new TestColHeader("VSSProviderType_LTH", 0),
                                                        new TestColHeader("VSSProviderVersion_LTH", 0)});
            foreach (VSSProviders intTempProvider in VSSProviderList)
            {
                if (intTempProvider.Id.Equals(VSSProviderGUID, StringComparison.OrdinalIgnoreCase))
                {
                    isProviderInstalled = true;
                }
                ReportData.AddTestRow(new TestRow(SdRptTbl.StatusType.Success, new string[] { 
                                                intTempProvider.Name,
                                                intTempProvider.Id,
                                                intTempProvider.ProviderType,
                                                intTempProvider.Version}));
            }
            // The table reaches Run through this field rather than the return value.
            VSSErrorTest_RPT = ReportData;
            return isProviderInstalled;
        }
        #endregion
    }
}
