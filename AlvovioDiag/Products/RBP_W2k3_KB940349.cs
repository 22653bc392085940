/*********************************************

This is a restore bad pointer that checks for 
KB940349 which is a hotfix for Microsoft Windows Server 2003.
http://support.microsoft.com/kb/940349/en-us
http://www.microsoft.com/downloads/details.aspx?FamilyId=0ECDD5CB-0FE4-49EF-A2C4-7B4B489BB50F&displaylang=en

**********************************************/
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;


namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Runs only on Windows Server 2003, 32- or 64-bit. It looks for an installed update whose
    /// patch name contains KB940349 and reports Pass when one is found or Fail when none is.
    /// </summary>
    public class RBP_W2k3_KB940349 : GenericReporter
    {
        #region RBP_W2k3_KB940349
        public RBP_W2k3_KB940349()
        {
        }
        
        private string _Title = "MsftOs_RBP_W2k3_KB940349_Title_LT";
        private string RptGuid = "RBP_W2k3_KB940349";
        private string RptOK = "MsftOs_RBP_W2k3_KB940349_OK_LT";
        private string RptError = "MsftOs_RBP_W2k3_KB940349_Error_LT";
        /// <summary>
        /// This key is used only when Run catches an exception.
        /// </summary>
        private string RptInternalError = "MsftOs_RBP_W2k3_KB940349_InternalError_LT";
        #endregion
        #region Properties

        public override SdProdScanTbl.CategoryType Category
        {
            get
            {
                return SdProdScanTbl.CategoryType.ProductPatching;
            }
        }

        public override string Problem
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Overview
        {
            get
            {
                return "MsftOs_RBP_W2k3_KB940349_LT";
            }
        }

        public override string Title
        {
            get
            {
                return _Title;
            }
        }

        protected override string ReportName
        {
            get
            {
                return "RBP_W2k3_KB940349";
            }
        }
        #endregion

        /// <summary>
        /// Checks to see if KB940349 is installed
        /// </summary>
        /// <returns>True if installed.</returns>
        private bool HotFixInstalled()
        {
            bool HotFixExists = false;
                SqlWhere intPatch = new SqlWhere();
                // The % on both sides makes Like match the text anywhere in the patch name, so a
                // name with extra words before and after it still counts.
                intPatch.And(MSIOsUpdatesTbl.PatchName_LTH, SqlWhere.Operator.Like, "%KB940349%");
                try
                {
                    // A non-null row means at least one matching update was recorded.
                    if (TableRow<MSIOsUpdates, MSIOsUpdatesTbl>.Lookup(Db, intPatch, null) != null)
                    {
                        HotFixExists = true;
                    }
                }
                catch (Exception Ex)
                {
                    Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, Ex.ToString()), false);
                    // A lookup exception is logged and treated as not installed, so Run reports
                    // Fail for it and not Error.
                    return false;
                }
            return HotFixExists;
        }

        #region Base Reporter
        /// <summary>
        /// Does the Report
        /// </summary>
        override public SdCmdTbl.Status Run()
        {            
            // The KB entry is added before the OS check, so it is attached even when the report
            // ends as not applicable.
            this.AddKb("MsftOs_RBP_W2k3_KB940349_KBTitle_LT", 0, "MsftOs_RBP_W2k3_KB940349_KBPurpose_LT", "TECH130878");

            //Don't run the report if the Client is not Windows 2K3 or Windows 2K3 64
            SdSystem intSys = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
            // Any other OsType skips the check and falls through to Not_Applicable.
            if (intSys.OsType == SdOs.OsType.Win2k3 ||
                intSys.OsType == SdOs.OsType.Win2k3_64)
            {
                SdRptTbl.StatusType ResultStatus = SdRptTbl.StatusType.Pass;
                RptTest HotFixErrorTest_RPT = null;
                // TestName stays empty unless the try block sets it to RptOK or RptError.
                string TestName = "";
                try
                {
                    if (!HotFixInstalled())
                    {
                        ResultStatus = SdRptTbl.StatusType.Fail;
                        TestName = RptError;
                    }
                    else
                    {
                        ResultStatus = SdRptTbl.StatusType.Pass;
                        TestName = RptOK;
                    }
                }
                catch (Exception ex) //any exception thrown
                {
                    this.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, ex.StackTrace));
                    ResultStatus = SdRptTbl.StatusType.Error;
                    HotFixErrorTest_RPT = new RptTestSingleCol(RptGuid, ResultStatus, RptInternalError);
                }
                // The test that gets added is always built here from ResultStatus and TestName.
                // After the catch ran, these are Error and the empty TestName.
                HotFixErrorTest_RPT = new RptTestSingleCol(RptGuid, ResultStatus, TestName);
                this.AddTest(HotFixErrorTest_RPT);

                //Determines if the report passed or failed and sets that as the report status
                if (ResultStatus == SdRptTbl.StatusType.Error)
                {
                    // Only Error maps to Failure, so a missing hotfix (Fail) still returns
                    // Success.
                    return SdCmdTbl.Status.Failure;
                }
                else
                {
                    return SdCmdTbl.Status.Success;
                }
            }
            //report status not applicable-OS is not Win2k3
            Status = SdRptTbl.StatusType.Not_Applicable;
            // No test is added on other systems, and the command still reports Success.
            return SdCmdTbl.Status.Success;
        }
        #endregion        
    }
}
