/*
 * Reports the state of the EnableLUA registry value as one test row, and Title is chosen from the
 * reporter's Status. Run registers the knowledge-base entry and then calls IsUACEnabled. That call
 * adds one row: from the registry value when it exists, from the OS type when it does not, or
 * Unknown when the script item is absent or a step throws.
 */
using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class RPI_UACStatus : GenericReporter
    {
        public override SdProdScanTbl.CategoryType Category => SdProdScanTbl.CategoryType.NetworkConfiguration;
        public override string Overview => "MsftOs_RPI_UACStatus_Overview_LT";

        public override string Problem => String.Empty;
        protected override string ReportName => "RPI_UACStatus";

        public override string Title
        {
            get
            {
                // Error and any status without its own case share the generic title.
                switch (Status)
                {
                    case SdRptTbl.StatusType.Ok:
                        return "MsftOs_RPI_UACStatus_TitleOk_LT";
                    case SdRptTbl.StatusType.Warning:
                        return "MsftOs_RPI_UACStatus_TitleWarning_LT";
                    case SdRptTbl.StatusType.Unknown:
                        return "MsftOs_RPI_UACStatus_TitleUnknown_LT";
                    case SdRptTbl.StatusType.Error:
                    default:
                        return "MsftOs_RPI_UACStatus_Title_LT";
                }
            }
        }

        public override SdCmdTbl.Status Run()
        {
            AddKb("MsftOs_RPI_UACStatus_KBTitle_LT", 0, "MsftOs_RPI_UACStatus_KBPurpose_LT",
                "MsftOs_RPI_UACStatus_KBURL_LT");

            IsUACEnabled();
            return SdCmdTbl.Status.Success;
        }

        private void IsUACEnabled()
        {
            ScriptItem scriptITem;
            bool isPresent = ScriptItemList.TryGetValue("EnableLUA", out scriptITem);

            try
            {
                if (isPresent)
                {
                    StRegValue strResult = StRegValue.Lookup(Db, ((ScRegValue)scriptITem).Uid);
                    // An existing value of "1" gives Warning, and any other existing value gives
                    // Ok.
                    if (strResult != null && strResult.Exists)
                    {
                        string regValue = strResult.Value;
                        if (regValue.Equals("1"))
                            AddTest(new RptTestSingleCol("IsUACEnabled", SdRptTbl.StatusType.Warning, "MsftOs_RPI_UACStatus_IsUACEnabled_True_LT"));
                        else
                            AddTest(new RptTestSingleCol("IsUACEnabled", SdRptTbl.StatusType.Ok, "MsftOs_RPI_UACStatus_IsUACEnabled_False_LT"));
                    }
                    else
                    {
                        // With no value, OS types ordered below WinVistaX86 get Info, and later
                        // ones get Ok, the same result as an existing value other than 1.
                        SdSystem system = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
                        if (system.OsType < Framework.SdOs.OsType.WinVistaX86)
                        {
                            AddTest(new RptTestSingleCol("IsUACEnabled", SdRptTbl.StatusType.Info, "MsftOs_RPI_UACStatus_IsUACEnabled_NotAvailable_LT"));
                        }
                        else
                        {
                            AddTest(new RptTestSingleCol("IsUACEnabled", SdRptTbl.StatusType.Ok, "MsftOs_RPI_UACStatus_IsUACEnabled_False_LT"));
                        }
                    }
                    // Returning here means the Unknown row below is added only for an absent item
                    // or an exception.
                    return;
                }
                
            }
            catch { }

            AddTest(new RptTestSingleCol("IsUACEnabled", SdRptTbl.StatusType.Unknown, "MsftOs_RPI_UACStatus_IsUACEnabled_Unknown_LT"));
        }
    }
}
