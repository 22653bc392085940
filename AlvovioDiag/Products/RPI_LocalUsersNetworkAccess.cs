/*
 * Reports whether the current user is signed into a domain and whether simple file sharing is on,
 * adding one test row for each. Run first compares the ComputerName registry value with the
 * USERDOMAIN OS variable and stores the result in isLoggedIntoDomain. It then reads the forceguest
 * registry value and picks the severity of the sharing row from that stored domain result, so the
 * domain check must run first. Either check leaves its nullable field null when it cannot decide,
 * and Title and State are derived from the two fields afterwards.
 */
using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class RPI_LocalUsersNetworkAccess : GenericReporter
    {
        /// <summary>
        /// Bit flags, so one value can hold a domain result and a sharing result at once; Unknown
        /// (0) means neither is known.
        /// </summary>
        [Flags()]
        private enum ReportState
        {
            Unknown = 0,
            NotLoggedIntoDomain = 1,
            LoggedIntoDomain = 2,
            SimpleSharingNotEnabled = 4,
            SimpleSharingEnabled = 8
        };

        /// <summary>
        /// Null when the domain check found no data or threw; only LoggedIntoDomain sets it.
        /// </summary>
        private bool? isLoggedIntoDomain = null;
        /// <summary>
        /// Null until SimpleFileSharingEnabled reads the forceguest value, and it stays null if
        /// that read throws.
        /// </summary>
        private bool? isSimpleSharingEnabled = null;


        public override string Title
        {
            get
            {
                // Precedence: unknown sharing wins over everything, then unknown domain, then a
                // domain logon, and only after that does the sharing state decide. A domain logon
                // with sharing on therefore still gets the domain title.
                if (!isSimpleSharingEnabled.HasValue)
                    return "MsftOs_RPI_LocalUsersNetworkAccess_TitleSFSUnknown_LT";

                if (!isLoggedIntoDomain.HasValue)
                    return "MsftOs_RPI_LocalUsersNetworkAccess_TitleDomainUnknown_LT";

                if (isLoggedIntoDomain == true && isLoggedIntoDomain.HasValue)
                    return "MsftOs_RPI_LocalUsersNetworkAccess_TitleDomain_LT";

                if (isSimpleSharingEnabled == true && isSimpleSharingEnabled.HasValue)
                    return "MsftOs_RPI_LocalUsersNetworkAccess_TitleSFSEnabled_LT";
                else
                    return "MsftOs_RPI_LocalUsersNetworkAccess_TitleSFSDisabled_LT";
            }
        }

        public override SdProdScanTbl.CategoryType Category => SdProdScanTbl.CategoryType.NetworkConfiguration;
        public override string Overview => "MsftOs_RPI_LocalUsersNetworkAccess_Overview_LT";
        public override string Problem => String.Empty;
        protected override string ReportName => "RPI_LocalUsersNetworkAccess";

        private ReportState State
        {
            get
            {
                // Each field adds at most one flag, so a fully known state is a sum such as 2 | 8
                // = 10 (domain, sharing enabled); a null field adds nothing.
                ReportState state = ReportState.Unknown;

                if (isLoggedIntoDomain == true)
                    state |= ReportState.LoggedIntoDomain;
                if (isLoggedIntoDomain == false)
                    state |= ReportState.NotLoggedIntoDomain;
                if (isSimpleSharingEnabled == true)
                    state |= ReportState.SimpleSharingEnabled;
                if (isSimpleSharingEnabled == false)
                    state |= ReportState.SimpleSharingNotEnabled;

                return state;
            }
        }

        public override SdCmdTbl.Status Run()
        {
            AddKb("MsftOs_RPI_LocalUsersNetworkAccess_KBTitle_LT", 0, "MsftOs_RPI_LocalUsersNetworkAccess_KBPurpose_LT",
                "MsftOs_RPI_LocalUsersNetworkAccess_KBURL_LT");

            LoggedIntoDomain();
            // Passes the field that LoggedIntoDomain has just set; with the calls swapped, this
            // call would see null and record the Warning row.
            SimpleFileSharingEnabled(isLoggedIntoDomain);
            
            return SdCmdTbl.Status.Success;
        }

        private void LoggedIntoDomain()
        {
            ScriptItem scriptITem;
            // A missing ComputerName item or a null USERDOMAIN leads to the Unknown row and leaves
            // the field null.
            bool isPresent = ScriptItemList.TryGetValue("ComputerName", out scriptITem);
            String userDomainName = OsVarTbl.Get<string>(Db, OsVarTbl.VarType.Os, "USERDOMAIN", (string)null);
            // Both sides are lowered so the comparison ignores case.
            userDomainName = userDomainName?.ToLower();

            try
            {
                if (isPresent && userDomainName != null)
                {
                    StRegValue strResult = StRegValue.Lookup(Db, ((ScRegValue)scriptITem).Uid);
                    string regValue = strResult.Value;
                    regValue = regValue.ToLower();

                    // A USERDOMAIN equal to the machine name counts as a local logon, and any
                    // other name counts as a domain. For example, ComputerName PC1 with USERDOMAIN
                    // pc1 gives false, while USERDOMAIN CORP gives true and appends the lowered
                    // name corp to the row text.
                    if (!regValue.Equals(userDomainName))
                    {
                        AddTest(new RptTestSingleCol("LoggedIntoDomain", SdRptTbl.StatusType.Success, "MsftOs_RPI_LocalUsersNetworkAccess_LoggedIntoDomain_True_LT : " + userDomainName));
                        this.isLoggedIntoDomain = true;
                    }
                    else
                    {
                        AddTest(new RptTestSingleCol("LoggedIntoDomain", SdRptTbl.StatusType.Info, "MsftOs_RPI_LocalUsersNetworkAccess_LoggedIntoDomain_False_LT"));
                        this.isLoggedIntoDomain = false;
                    }
                }
                else
                {
                    AddTest(new RptTestSingleCol("LoggedIntoDomain", SdRptTbl.StatusType.Unknown, "MsftOs_RPI_LocalUsersNetworkAccess_LoggedIntoDomain_Unknown_LT"));
                }
            }
            catch (Exception)
            {

            }
        }

        private void SimpleFileSharingEnabled(bool? isLoggedIntoDomain)
        {
            ScriptItem scriptITem;
            // isPresent is not checked here; when the item is missing, or the lookup or cast
            // throws, the catch records the Unknown row and the field stays null.
            bool isPresent = ScriptItemList.TryGetValue("forceguest", out scriptITem);

            try
            {
                StRegValue strResult = StRegValue.Lookup(Db, ((ScRegValue)scriptITem).Uid);
                string regValue = strResult.Value;

                // Only the exact string "0" means sharing is off; any other value is treated as
                // on.
                if (regValue.Equals("0"))
                {
                    AddTest(new RptTestSingleCol("SimpleFileSharingEnabled", SdRptTbl.StatusType.Success, "MsftOS_RPI_LocalUsersNetworkAccess_SimpleFileSharingEnabled_False_LT"));
                    this.isSimpleSharingEnabled = false;
                }
                else
                {
                    // With sharing on, the severity depends on the domain result: Info for a
                    // domain logon, Error for a local logon and Warning when the domain state is
                    // unknown.
                    if (isLoggedIntoDomain != null)
                    {
                        if ((bool)isLoggedIntoDomain == true)
                            AddTest(new RptTestSingleCol("SimpleFileSharingEnabled", SdRptTbl.StatusType.Info, "MsftOS_RPI_LocalUsersNetworkAccess_SimpleFileSharingEnabled_True_LT"));
                        else
                            AddTest(new RptTestSingleCol("SimpleFileSharingEnabled", SdRptTbl.StatusType.Error, "MsftOS_RPI_LocalUsersNetworkAccess_SimpleFileSharingEnabled_True_LT"));
                    }
                    else
                    {
                        AddTest(new RptTestSingleCol("SimpleFileSharingEnabled", SdRptTbl.StatusType.Warning, "MsftOS_RPI_LocalUsersNetworkAccess_SimpleFileSharingEnabled_True_LT"));
                    }

                    this.isSimpleSharingEnabled = true;
                }
            }
            catch (Exception)
            {
                AddTest(new RptTestSingleCol("SimpleFileSharingEnabled", SdRptTbl.StatusType.Unknown, "MsftOS_RPI_LocalUsersNetworkAccess_SimpleFileSharingEnabled_Unknown_LT"));
            }
        }
    }
}
