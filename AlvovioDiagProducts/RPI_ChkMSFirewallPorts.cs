/*
 * Reports how Windows Firewall treats ports 139 and 445, as a list of single-column test rows. Run
 * calls CheckStatus, which finds the firewall record and its current profile, then reads each
 * port's enabled flag and scope from the open-ports table through CheckPortStatus. A fixed
 * decision chain maps those values to a status for the overall result, the firewall state, the
 * exceptions setting and each port. An OS and installed-product check can then soften Problem
 * statuses before the rows are added. Row text is a localization key, optionally followed by a
 * pipe and an argument, as GetStatusString builds it.
 */
using System;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Products
{
    /// <summary>
    /// For check main microsoft firewall  open ports 139 and 445 .
    /// </summary>
    public class RPI_ChkMSFirewallPorts : ParameterizedReporter
    {
        /// <summary>
        /// Result of CheckPortStatus; Disabled also covers a port with no table row and a failed
        /// query.
        /// </summary>
        private enum ScopeStatus
        {
            Scope_ALL,
            Scope_LocalSubNet,
            Scope_Custom,
            Disabled
        }

        public RPI_ChkMSFirewallPorts()
        {
            // FullName is assigned only here, so Overview always formats with an empty argument.
            SetCategory = SdProdScanTbl.CategoryType.RemovablePortability;
            FullName = "";
        }

        protected override string ReportName
        {
            get { return "RptMSFirewallPorts"; }
        }

        public override string Overview
        {
            get
            {
                return string.Format("| RptMSFirewallPorts_Overview_LT|{0}", FullName);
            }
        }

        public override string Title
        {
            get
            {
                // Status comes from the base reporter; any value other than Informational or
                // PotentialIssue, for example Problem, selects the error title.
                if (Status == SdRptTbl.StatusType.Informational)
                    return "RptMSFirewallPorts_Title_LT";
                else if (Status == SdRptTbl.StatusType.PotentialIssue)
                    return "RptMSFirewallPorts_TitleWrn_LT";
                else
                    return "RptMSFirewallPorts_TitleErr_LT";
            }
        }

        public string FullName 
        {
            get;
            private set;
        }


        /// <summary>
        /// Always returns Success; the findings travel only through the test rows that CheckStatus
        /// adds.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            CheckStatus();
            return SdCmdTbl.Status.Success;
        }

        /// <summary>
        /// Get the current main profile of FW status.
        /// Then check the Ports for the.
        /// </summary>
        private void CheckStatus()
        {
            WindowsFirewall1 fwMain = WindowsFirewall1.Lookup(Db);
            // With no firewall record, the SharedAccess service lookup decides the message: if it
            // returns without throwing, the not-installed key is used, and if it throws, the
            // no-service key is used. In either case no port rows are written.
            if (fwMain == null)
            {
                try
                {
                    Service fwSvc = Service.Lookup(Db, "SharedAccess");
                    AddTest(new RptTestSingleCol("MSFWInstallState", SdRptTbl.StatusType.Informational, "RptMSFirewallPorts_MSFWNotnstalled_LT"));
                }
                catch (Exception)
                {
                    AddTest(new RptTestSingleCol("MSFWInstallState", SdRptTbl.StatusType.Informational, "RptMSFirewallPorts_MSFWNoSVC_LT"));
                }
                return;
            }

            Fw1Profile profile = fwMain.GetCurrentProfile();

            // A missing current profile is reported with the disabled key and ends the check
            // before any port is queried.
            if (profile == null)
            {
                AddTest(new RptTestSingleCol("MSFWInstallState", SdRptTbl.StatusType.Informational, "RptMSFirewallPorts_MSFWDisabled_LT"));
                return;
            }

            ScopeStatus netbiosStatus = CheckPortStatus(profile, 139);
            ScopeStatus cifsAdminStatus = CheckPortStatus(profile, 445);
            SdRptTbl.StatusType resultStatus;
            SdRptTbl.StatusType fwStatus;
            SdRptTbl.StatusType fwExceptionStatus;
            SdRptTbl.StatusType fwPortsStatus139, fwPortsStatus445;
             
            #region ScopeMatrix

            
            // Branches are tested in order and the first match wins, so firewall off outranks
            // exceptions-not-allowed, which outranks the port scopes. Example: firewall on,
            // exceptions allowed, 139 LocalSubnet and 445 Disabled match no earlier branch and
            // fall to the last one, giving PotentialIssue for the result and for both ports.
            if (!profile.FirewallEnabled)
            {             
                resultStatus = SdRptTbl.StatusType.Informational;
                fwStatus = SdRptTbl.StatusType.Informational;
                
                fwExceptionStatus = SdRptTbl.StatusType.Skipped;
                fwPortsStatus139 = SdRptTbl.StatusType.Skipped;
                fwPortsStatus445 = SdRptTbl.StatusType.Skipped;
            }
            else if (profile.ExceptionsNotAllowed)
            {
                resultStatus = SdRptTbl.StatusType.Problem;
                fwStatus = SdRptTbl.StatusType.Skipped;

                fwExceptionStatus = SdRptTbl.StatusType.Problem;
                fwPortsStatus139 = SdRptTbl.StatusType.Skipped;
                fwPortsStatus445 = SdRptTbl.StatusType.Skipped;
            }
            else if (netbiosStatus == ScopeStatus.Disabled && cifsAdminStatus == ScopeStatus.Disabled)
            {
                resultStatus = SdRptTbl.StatusType.Problem;
                fwStatus = SdRptTbl.StatusType.Skipped;
                
                fwExceptionStatus = SdRptTbl.StatusType.Informational;
                fwPortsStatus139 = SdRptTbl.StatusType.Problem;
                fwPortsStatus445 = SdRptTbl.StatusType.Problem;
            }
            else if (cifsAdminStatus == ScopeStatus.Scope_ALL)
            {
                resultStatus = SdRptTbl.StatusType.Informational;
                fwStatus = SdRptTbl.StatusType.Skipped;

                fwExceptionStatus = SdRptTbl.StatusType.Informational;
                fwPortsStatus139 = netbiosStatus == ScopeStatus.Scope_ALL ? SdRptTbl.StatusType.Informational : SdRptTbl.StatusType.Skipped;
                fwPortsStatus445 = SdRptTbl.StatusType.Informational;
            } 
            else if (netbiosStatus == ScopeStatus.Scope_ALL)
            {
                resultStatus = SdRptTbl.StatusType.Informational;
                fwStatus = SdRptTbl.StatusType.Skipped;

                fwExceptionStatus = SdRptTbl.StatusType.Informational;
                fwPortsStatus139 = SdRptTbl.StatusType.Informational;
                fwPortsStatus445 = cifsAdminStatus == ScopeStatus.Scope_ALL ? SdRptTbl.StatusType.Informational : SdRptTbl.StatusType.Skipped;
            }
            else
            {
                resultStatus = SdRptTbl.StatusType.PotentialIssue;
                fwStatus = SdRptTbl.StatusType.Skipped;

                fwExceptionStatus = SdRptTbl.StatusType.Informational;
                fwPortsStatus139 = SdRptTbl.StatusType.PotentialIssue;
                fwPortsStatus445 = SdRptTbl.StatusType.PotentialIssue;
            }

            #endregion

            // On Vista and Windows 7, when the product passed to IsInstalled is present, every
            // Problem becomes PotentialIssue. An extra Skipped info row is also added unless the
            // overall result is Informational.
            SdSystem win = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
            if (win.OsType == SdOs.OsType.Vista || win.OsType == SdOs.OsType.Win7)
            {
                if (SdProd.IsInstalled(Db, "EPClient"))
                {
                    if (fwStatus == SdRptTbl.StatusType.Problem)
                        fwStatus = SdRptTbl.StatusType.PotentialIssue;

                    if (fwExceptionStatus == SdRptTbl.StatusType.Problem)
                        fwExceptionStatus = SdRptTbl.StatusType.PotentialIssue;

                    if (fwPortsStatus139 == SdRptTbl.StatusType.Problem)
                        fwPortsStatus139 = SdRptTbl.StatusType.PotentialIssue;

                    if (fwPortsStatus445 == SdRptTbl.StatusType.Problem)
                        fwPortsStatus445 = SdRptTbl.StatusType.PotentialIssue;

                    if (resultStatus != SdRptTbl.StatusType.Informational)
                        AddTest(new RptTestSingleCol("MSFWInfo", SdRptTbl.StatusType.Skipped, "RptMSFirewallPorts_Info_LT"));
                }                
            }

            // fwStatus is Informational only in the firewall-off branch, so the disabled text
            // appears only then; every other branch shows the enabled text with a Skipped status.
            if (fwStatus == SdRptTbl.StatusType.Informational)
                AddTest(new RptTestSingleCol("MSFWState", fwStatus, "RptMSFirewallPorts_MSFWDisabled_LT"));
            else
                AddTest(new RptTestSingleCol("MSFWState", fwStatus, "RptMSFirewallPorts_MSFWEnabled_LT"));


            // The key is chosen from the status after the softening above, so only an unsoftened
            // Problem selects the ExecEnabled key.
            if (fwExceptionStatus == SdRptTbl.StatusType.Problem)
                AddTest(new RptTestSingleCol("MSFWException", fwExceptionStatus, "RptMSFirewallPorts_MSFWExecEnabled_LT"));
            else
                AddTest(new RptTestSingleCol("MSFWException", fwExceptionStatus, "RptMSFirewallPorts_MSFWExecDisabled_LT"));


            // Each port row's text comes from that port's scope, independent of the status chosen
            // for the row.
            AddTest(new RptTestSingleCol("MSFWPortStatus139", fwPortsStatus139, GetStatusString(netbiosStatus, 139)));


            AddTest(new RptTestSingleCol("MSFWPortStatus445", fwPortsStatus445, GetStatusString(cifsAdminStatus, 445)));


        }
        
        /// <summary>
        /// Check Ports from table "WinFw1OpenPort" .
        /// </summary>
        /// <param name="profile">Current active profile , such as Public , Standard domain etc.</param>
        /// <returns>Port Status.</returns>
        private ScopeStatus CheckPortStatus(Fw1Profile profile,int portID)
        {
            try
            {
                // The query filters by port number, and only the first returned row is read:
                // column 0 is the enabled flag and column 1 is the scope text.
                Sql sql = new Sql(Db, WinFw1OpenPortsTbl.ToString());
                sql.AddFields(WinFw1OpenPortsTbl.Enabled, WinFw1OpenPortsTbl.Scope_LTHD);
                sql.Where.And(WinFw1OpenPortsTbl.Port, SqlWhere.Operator.Equal, portID);

                DataTable data = sql.ExecuteRows(DbException.Throw.Yes);

                if (data != null && data.Rows.Count > 0)
                {
                    DataRow row = data.Rows[0];
                    bool enabled = (bool)row[0];

                    if (!enabled)
                        return ScopeStatus.Disabled;

                    // Scope matching uses object Equals against exact strings, so it is
                    // case-sensitive; any other scope text counts as Scope_Custom.
                    if (row[1].Equals("All"))
                        return ScopeStatus.Scope_ALL;

                    if (row[1].Equals("LocalSubnet"))
                        return ScopeStatus.Scope_LocalSubNet;
                    else
                        return ScopeStatus.Scope_Custom;
                }
             
            }
            catch (Exception)
            {
            }

            // Reached when no row matches or when an exception is swallowed above, so these cases
            // read the same as a closed port.
            return ScopeStatus.Disabled;
        }

        /// <summary>
        /// Get config for the scope of a port.
        /// </summary>
        /// <param name="status">Scope status</param>
        /// <param name="port">Port number</param>
        /// <returns>Ports Status</returns>
        private string GetStatusString(ScopeStatus status , int port)
        {
            DebugLog.Current.Write(DebugLog.EntryType.Debug, Enum.GetName(typeof(ScopeStatus), status));
            // Produces a pipe-separated key and port; for example, Scope_LocalSubNet with 139
            // gives the LocalSubNet key followed by |139. Disabled falls to the default closed
            // key.
            switch (status)
            {                                        
                case ScopeStatus.Scope_ALL:
                    {
                        return string.Format("| ScopeAll_LT|{0}", port);
                    }
                case ScopeStatus.Scope_LocalSubNet:
                    {
                        return string.Format("| ScopeLocalSubNet_LT|{0}", port);
                    }
                case ScopeStatus.Scope_Custom:
                    {
                        return string.Format("| ScopeCustom_LT|{0}", port);
                    }
                default:
                    {
                        return string.Format("| ScopeClosed_LT|{0}", port);
                    }                                    
            }               
        }
    }
}
