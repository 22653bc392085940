/*
 * Checks a configurable list of Windows services, each described by an ScService entry, against
 * the service data stored in Db, and adds report tests for each. Run looks up every service. A
 * missing record yields a not-installed test. Otherwise it adds either one combined test or
 * separate exit-code, running and startup-mode tests, plus an optional test on a non-system logon
 * account and optional privilege tests. Each ScService decides, through its Interpret and StatusIf
 * members, what status a finding gets, and Hidden is treated as no finding. Text keys are built
 * from ReportName, which is fixed to RptServices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;
using System.Windows.Markup;
using Microsoft.Win32;


namespace Alvovio.Diag {
  namespace Products {

    /// <summary>
    /// Lets XAML markup list ScService entries directly as content; they land in Services.
    /// </summary>
    [ContentPropertyAttribute("Services")]
    public class RptServices : ParameterizedReporter {

      public RptServices() : base() {
        Services = new List<ScService>();
      }
      protected sealed override string ReportName { get { return "RptServices"; } }
      /// <summary>
      /// Uses the given list itself as Services, not a copy.
      /// </summary>
      public RptServices(List<ScService> services)
        : base() {
        Services = services;
      }
      public List<ScService> Services { get; private set; }
      public override string Title {
        get {
          // The first title whose status equals the current Status wins; with no match the base
          // title is used.
          foreach (RptTitle title in RptTitleList) {
            if (Status == title.Status) return title.Title;
          }
          return base.Title;
        }
      }

      public override SdCmdTbl.Status Run() {
        foreach (ScService service in Services) {
          service.LookupFromResources(this);
          Service service_data = null;
          // Any lookup exception is swallowed and leaves service_data null, so an unreadable
          // service is reported exactly like one that is not installed.
          try { service_data = Service.Lookup(Db, service.ServiceName); }
          catch { }
          // Collapsed mode adds one combined status test, then the logon-account test and the
          // optional privilege tests.
          if (service.CollapseToOneTest) {
            if (service_data == null) {
              AddInstallStatusTest(service, false);
              continue;
            }
            AddFullServiceTest(service, true, service_data.ExitCode, service_data.ServiceStartMode, service_data.ServiceStatus);
            AddStatusIfLoginUserNotSystemAccount(service, service_data.LogonAs);
            if (((ScService)service).TestLoginUserPermissionsIfNotSystemAccount)
              AddServiceUserCredTest(service, service_data, true);
            continue;
          }
          // In expanded mode a missing service gets only the not-installed test; an installed one
          // gets install, exit-code, running, startup-mode and logon tests in that order.
          if (service_data == null) {
            AddInstallStatusTest(service, false);
            continue;
          }
          AddInstallStatusTest(service, true);
          AddExitCodeTest(service, service_data.ExitCode);
          AddRunningTest(service, service_data.ServiceStatus);
          AddStartupModeTest(service, service_data.ServiceStartMode);
          AddStatusIfLoginUserNotSystemAccount(service, service_data.LogonAs);
          if (((ScService)service).TestLoginUserPermissionsIfNotSystemAccount)
            AddServiceUserCredTest(service, service_data, true);
        }
        // Returns Ok whatever the tests found; the findings are carried by the test statuses.
        return SdCmdTbl.Status.Ok;
      }

        

      /// <summary>
      /// The ScService decides the status for installed or missing; the test id is
      /// IsServiceInstalled_ plus the service name, e.g. IsServiceInstalled_Svc.
      /// </summary>
      private void AddInstallStatusTest(ScService svc, bool installed) {
        SdRptTbl.StatusType svc_type = svc.InterpretInstallStatus(installed);
        string install_tag = installed ? "Installed" : "NotInstalled";
        AddTest(new RptTestSingleCol("IsServiceInstalled_" + svc.ServiceName, svc_type, BuildLT(install_tag, svc.ServiceName)));
      }
      private void AddStartupModeTest(ScService svc, ServiceTbl.ServiceStartMode mode) {
        SdRptTbl.StatusType stype = svc.InterpretStartMode(mode);
        // The text key embeds the mode name: with ReportName RptServices, a mode printing as
        // Manual gives RptServices_StartupMode_Manual_LT.
        AddTest(new RptTestSingleCol("ServiceMode_" + svc.ServiceName, stype, BuildLT("StartupMode", svc.ServiceName, ReportName + "_StartupMode_" + mode.ToString() + "_LT")));
      }

      private void AddStatusIfLoginUserNotSystemAccount(ScService svc, string UserName){
        // Adds a test only when the entry asks for one (status not Hidden), the logon name is
        // non-empty, and the name contains none of localsystem, networkservice or localservice in
        // any letter case; e.g. NT AUTHORITY\NetworkService is skipped, while DOMAIN\svcuser is
        // reported.
        if (
            (svc.StatusIfLoginUserNotSystemAccount != SdRptTbl.StatusType.Hidden) &&
            (!string.IsNullOrEmpty(UserName)) &&
            (!(UserName.ToLower().Contains("localsystem"))) &&
            (!(UserName.ToLower().Contains("networkservice"))) &&
            (!(UserName.ToLower().Contains("localservice")))
            )
          {
            // The text key names the configured status, e.g.
            // RptServices_NotSystemAccount_Warning_LT for Warning.
            AddTest(
              new RptTestSingleCol(
                "NotSystemAccount_" + svc.ServiceName,
                svc.StatusIfLoginUserNotSystemAccount,
                BuildLT(
                  "NotSystemAccount",
                  svc.ServiceName,
                  ReportName + "_NotSystemAccount_" + svc.StatusIfLoginUserNotSystemAccount +"_LT"
                  )
                )
              );
          }
      }

      private void AddExitCodeTest(ScService svc, int code) {
        // The status comes from the entry's exit-code rule, and the raw code is passed into the
        // text.
        SdRptTbl.StatusType ctype = svc.InterpretExitCode(code);
        AddTest(new RptTestSingleCol("ServiceExitCode_" + svc.ServiceName, ctype, BuildLT("ExitCode", svc.ServiceName, code)));
      }
      private void AddRunningTest(ScService svc, ServiceTbl.ServiceStatus svc_status) {
        // Two independent checks that can both add a test under the same id, ServiceStatus_ plus
        // the name: the first flags a service that is not running, the second flags one that is
        // running.
        if (svc.StatusIfNotRunning != SdRptTbl.StatusType.Hidden) {
          // Running hides this test; any other state takes StatusIfNotRunning.
          SdRptTbl.StatusType stype = (svc_status == ServiceTbl.ServiceStatus.Running) ? SdRptTbl.StatusType.Hidden : svc.StatusIfNotRunning;
          AddTest(new RptTestSingleCol("ServiceStatus_" + svc.ServiceName, stype, BuildLT("Status", svc.ServiceName, ReportName + "_Status_" + svc_status.ToString() + "_LT")));
        }
        if (svc.StatusIfRunning != SdRptTbl.StatusType.Hidden) {
          // Mirror of the check above: only Running takes StatusIfRunning.
          SdRptTbl.StatusType stype = (svc_status == ServiceTbl.ServiceStatus.Running) ? svc.StatusIfRunning : SdRptTbl.StatusType.Hidden;
          AddTest(new RptTestSingleCol("ServiceStatus_" + svc.ServiceName, stype, BuildLT("Running", svc.ServiceName, ReportName + "_Running_" + svc_status.ToString() + "_LT")));
        }
      }
      /// <summary>
      /// Reports only the first finding, in fixed priority: install status, exit code, not running,
      /// startup mode, then running status. Several branch conditions assign stype while testing
      /// it, so if every check gives Hidden, the test ends with Hidden and the StatusGood text.
      /// </summary>
      private void AddFullServiceTest(ScService svc, bool installed, int exit_code, ServiceTbl.ServiceStartMode mode, ServiceTbl.ServiceStatus svc_status) {
        SdRptTbl.StatusType stype = svc.InterpretInstallStatus(installed);
        string tag = BuildLT("StatusGood", svc.ServiceName);
        if (stype != SdRptTbl.StatusType.Hidden) {
          string install_tag = installed ? "Installed" : "NotInstalled";
          tag = BuildLT(install_tag, svc.ServiceName);
        } else if ((stype = svc.InterpretExitCode(exit_code)) != SdRptTbl.StatusType.Hidden) {
          tag = BuildLT("ExitCode", svc.ServiceName, exit_code);
        } else if (svc_status != ServiceTbl.ServiceStatus.Running && svc.StatusIfNotRunning != SdRptTbl.StatusType.Hidden) {
          tag = BuildLT("Status", svc.ServiceName, ReportName + "_Status_" + svc_status.ToString() + "_LT");
          stype = svc.StatusIfNotRunning;
        } else if ((stype = svc.InterpretStartMode(mode)) != SdRptTbl.StatusType.Hidden) {
          tag = BuildLT("StartupMode", svc.ServiceName, ReportName + "_StartupMode_" + mode.ToString() + "_LT");
        } else if ((stype = svc.InterpretRunningStatus(svc_status)) != SdRptTbl.StatusType.Hidden) {
          tag = BuildLT("Running", svc.ServiceName, ReportName + "_Running_" + svc_status.ToString() + "_LT");
          stype = svc.StatusIfRunning;
        }
        AddTest(new RptTestSingleCol("ServiceStatus_" + svc.ServiceName, stype, tag));
      }


      /// <summary>
      /// Builds the privileges-required test and the privileges-forbidden test for the service's
      /// logon account and adds both; each row's status carries the outcome.
      /// </summary>
      private void AddServiceUserCredTest(ScService svcEntry, Service ServiceEntry, bool CollapseTest) {
        RptTest PrivOn = null;
        RptTest PrivOff = null;
        if (CollapseTest)
        {
          SdRptTbl.StatusType GenPrivOnResult = GenPrivOnResults(svcEntry, ServiceEntry, out PrivOn);
          SdRptTbl.StatusType GenPrivOffResult = GenPrivOffResults(svcEntry, ServiceEntry, out PrivOff);
        }
        else
        {
          SdRptTbl.StatusType GenPrivOnResult = GenPrivOnResults(svcEntry, ServiceEntry, out PrivOn);
          SdRptTbl.StatusType GenPrivOffResult = GenPrivOffResults(svcEntry, ServiceEntry, out PrivOff);
        }
        AddTest(PrivOn);
        AddTest(PrivOff);
      }

       /// <summary>
       /// Adds one row per privilege in PrivsOn: Hidden when the LogonAs account holds it, Error
       /// when it does not, with the description from ScLSAUserRights._Privileges. The try covers
       /// the whole loop, so one exception stops the remaining rows, is written to the command log
       /// and makes the return Error; otherwise the return is Hidden.
       /// </summary>
       private SdRptTbl.StatusType GenPrivOnResults(ScService SVCEntry, Service SERVICEEntry, out RptTest TestOut)
      {
           SdRptTbl.StatusType RetStatus = SdRptTbl.StatusType.Hidden;
           string TestName = "RptService_PrivOn_" + SVCEntry.ServiceName;

           // The title key is RptService_PrivsOnReq_LT followed by a space and the account name.
           RptTestMultipleCol PrivOnColTest = new RptTestMultipleCol(
              TestName,
              "RptService_PrivsOnReq_LT " + SERVICEEntry.LogonAs,
              new List<TestColHeader> {
                new TestColHeader("DisplayName_LTH", 0),
                new TestColHeader("LogonAs_LTH", 0),
                new TestColHeader("PrivReq_LT", 0)
             });

           try
           {
           foreach (UserPrivs SvcPriv in SVCEntry.PrivsOn.Privs) 
              {
                    // Checks through Db whether the LogonAs account holds the privilege named by
                    // the enum value's string form.
                    bool Check_User_Privilege = Alvovio.Diag.Tables.LSAUserRights.CheckUserPrivilege(Db, SERVICEEntry.LogonAs, SvcPriv.PrivItem.ToString());
                    TestRow rowOn = null;
                    string PrivDesc = string.Empty;
                    
                    // The same privilege name keys both the rights check and this description
                    // lookup.
                    bool p = ScLSAUserRights._Privileges.TryGetValue(SvcPriv.PrivItem.ToString(), out PrivDesc);


                  if (Check_User_Privilege)
                     {
                      rowOn = new TestRow(SdRptTbl.StatusType.Hidden, new string[] { SERVICEEntry.DisplayName, SERVICEEntry.LogonAs, PrivDesc });
                     }
                  else
                   {
                      rowOn = new TestRow(SdRptTbl.StatusType.Error, new string[] { SERVICEEntry.DisplayName, SERVICEEntry.LogonAs, PrivDesc });
                   }
                  PrivOnColTest.AddTestRow(rowOn);
                }
           }
           catch(Exception ex)
           {
             // Logging opens its own database handle from App.Current.Sdb and disposes it in
             // finally, even if the write throws.
             Db db = App.Current.Sdb.OpenDb(new ObjectName());
             try
             {
                 new Alvovio.Diag.Tables.CmdLogEntry(new ObjectName(this), Alvovio.Diag.Tables.SdCmdLogTbl.EntryType.ExceptionCaught, "Exception Caught in GetDomainGroups(): " + ex.ToString())
                     .Write(db);
             }
             finally
             {
                 if (db != null)
                     db.Dispose();
             }
             RetStatus = SdRptTbl.StatusType.Error;
           }

           TestOut = PrivOnColTest;
           return RetStatus;
      }
     
       /// <summary>
       /// Inverse of GenPrivOnResults over PrivsOff: a row is Hidden when the account lacks the
       /// privilege and Error when it holds it. Here the try covers each privilege separately, so a
       /// failing check is logged, skips only that row and sets the return to Error, and the loop
       /// goes on.
       /// </summary>
       private SdRptTbl.StatusType GenPrivOffResults(ScService SVCEntry, Service SERVICEEntry, out RptTest TestOut)
       {
           SdRptTbl.StatusType RetStatus = SdRptTbl.StatusType.Hidden;
           string TestName = "RptService_PrivOff_" + SVCEntry.ServiceName;

           RptTestMultipleCol PrivOnColTest = new RptTestMultipleCol(
              TestName,
              "RptService_PrivsOffReq_LT " + SERVICEEntry.LogonAs,
              new List<TestColHeader> {
                new TestColHeader("DisplayName_LTH", 0),
                new TestColHeader("LogonAs_LTH", 0),
                new TestColHeader("PrivReq_LT", 0)
             });

           foreach (UserPrivs SvcPriv in SVCEntry.PrivsOff.Privs)
               {
                   try
                   {
                       bool Check_User_Privilege = Alvovio.Diag.Tables.LSAUserRights.CheckUserPrivilege(Db, SERVICEEntry.LogonAs, SvcPriv.PrivItem.ToString());
                       TestRow rowOn = null;
                       string PrivDesc = string.Empty;

                       bool p = ScLSAUserRights._Privileges.TryGetValue(SvcPriv.PrivItem.ToString(), out PrivDesc);
                       if (!Check_User_Privilege)
                       {
                           rowOn = new TestRow(SdRptTbl.StatusType.Hidden, new string[] { SERVICEEntry.DisplayName, SERVICEEntry.LogonAs, PrivDesc });
                       }
                       else
                       {
                           rowOn = new TestRow(SdRptTbl.StatusType.Error, new string[] { SERVICEEntry.DisplayName, SERVICEEntry.LogonAs, PrivDesc });
                       }
                       PrivOnColTest.AddTestRow(rowOn);
                    }
                    catch (Exception ex)
                    {
                        Db db = App.Current.Sdb.OpenDb(new ObjectName());
                        try
                        {
                            new Alvovio.Diag.Tables.CmdLogEntry(new ObjectName(this), Alvovio.Diag.Tables.SdCmdLogTbl.EntryType.ExceptionCaught, "Exception Caught in GetDomainGroups(): " + ex.ToString())
                                .Write(db);
                        }
                        finally
                        {
                            if (db != null)
                                db.Dispose();
                        }
                               
                        RetStatus = SdRptTbl.StatusType.Error;
                    }
               }
               // TestOut is set after the loop, so a test is returned even when some rows failed.
               TestOut = PrivOnColTest;
               return RetStatus;
       }

       /// <summary>
       /// Builds the domain-group and local-group admin tests for the service and adds both.
       /// </summary>
       private void AddServiceUserAdminGroupTest(ScService svcEntry, Service ServiceEntry, bool CollapseTest)
       {
           RptTest DomainGroup = null;
           RptTest LocalGroup = null;
           if (CollapseTest)
           {
               SdRptTbl.StatusType GenDomainGroupTestResult = GenDomainGroupTest(svcEntry, ServiceEntry, out DomainGroup);
               SdRptTbl.StatusType GenLocalAdminGroupTestResult= GenLocalAdminGroupTest(svcEntry, ServiceEntry, out LocalGroup);
           }
           else
           {
               SdRptTbl.StatusType GenDomainGroupTestResult = GenDomainGroupTest(svcEntry, ServiceEntry, out DomainGroup);
               SdRptTbl.StatusType GenLocalAdminGroupTestResult = GenLocalAdminGroupTest(svcEntry, ServiceEntry, out LocalGroup);
           }
           AddTest(DomainGroup);
           AddTest(LocalGroup);
       }

       /// <summary>
       /// Reads the stored groups whose type is Domain_Lt and adds one row per named group. Once
       /// any name contains admin in any letter case, IsInGroup stays true, so that group and every
       /// later one get Hidden rows while earlier ones get Debug1. For Users, Domain Admins, Guests
       /// the rows are Debug1, Hidden, Hidden. With no match, an Error row without columns is
       /// appended. The return value is Hidden in every case; the outcome is in the rows.
       /// </summary>
       private SdRptTbl.StatusType GenDomainGroupTest(ScService SVCEntry, Service SERVICEEntry, out RptTest TestOut)
       {
           SdRptTbl.StatusType RetStatus = SdRptTbl.StatusType.Hidden;
           string TestName = "RptService_DomainAdminGroup_" + SVCEntry.ServiceName;
           bool IsInGroup = false;
           RptTestMultipleCol DomainAdminGroupColTest = new RptTestMultipleCol(
              TestName,
              "RptService_DomainGroup_LT",
              new List<TestColHeader> {
                new TestColHeader("DisplayName_LTH", 0),
                new TestColHeader("LogonAs_LTH", 0),
                new TestColHeader("GroupName_LTH", 0)
             });

           SqlWhere Groupwhere = new SqlWhere();
           Groupwhere.And(UserGroupsTbl.GroupType_LTHD, SqlWhere.Operator.Equal, "Domain_Lt");
           List<Alvovio.Diag.Tables.UserGroups> domainGroups = new List<UserGroups>(Alvovio.Diag.Tables.UserGroups.LookupList(base.Db, Groupwhere));

           TestRow rowGN = null;
           foreach (Alvovio.Diag.Tables.UserGroups domainGroup in domainGroups)
           {
               // Unnamed groups are skipped entirely and count neither way.
               if (!string.IsNullOrEmpty(domainGroup.GroupName))
               {
                   if (domainGroup.GroupName.ToLower().Contains("admin".ToLower()))
                   {
                       IsInGroup = true;
                   }
                   if (IsInGroup)
                   {
                         rowGN = new TestRow(SdRptTbl.StatusType.Hidden, new object[] { new List<string> { SERVICEEntry.DisplayName, 
                           SERVICEEntry.LogonAs, domainGroup.GroupName } });
                   }
                   else
                   {
                    rowGN = new TestRow(SdRptTbl.StatusType.Debug1, new object[] { new List<string> { SERVICEEntry.DisplayName, 
                           SERVICEEntry.LogonAs, domainGroup.GroupName } });
                   }
                  DomainAdminGroupColTest.AddTestRow(rowGN);
               }
           }
           if (!IsInGroup)
           {
               DomainAdminGroupColTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error));
           }
                 
           
           TestOut = DomainAdminGroupColTest;
           return RetStatus;
       }

        /// <summary>
        /// Same procedure as GenDomainGroupTest, applied to groups of type Local_Lt.
        /// </summary>
        private SdRptTbl.StatusType GenLocalAdminGroupTest(ScService SVCEntry, Service SERVICEEntry, out RptTest TestOut)
       {
           SdRptTbl.StatusType RetStatus = SdRptTbl.StatusType.Hidden;
           string TestName = "RptService_LocalAdminGroup_" + SVCEntry.ServiceName;
 
           bool IsInGroup = false;
           RptTestMultipleCol LocalAdminGroupColTest = new RptTestMultipleCol(
              TestName,
              "RptService_LocalGroup_LT",
              new List<TestColHeader> {
                new TestColHeader("DisplayName_LTH", 0),
                new TestColHeader("LogonAs_LTH", 0),
                new TestColHeader("GroupName_LTH", 0)
             });


           SqlWhere Groupwhere = new SqlWhere();
           Groupwhere.And(UserGroupsTbl.GroupType_LTHD, SqlWhere.Operator.Equal, "Local_Lt");
           List<Alvovio.Diag.Tables.UserGroups> domainGroups = new List<UserGroups>(Alvovio.Diag.Tables.UserGroups.LookupList(base.Db, Groupwhere));

           TestRow rowGN = null;

           foreach (Alvovio.Diag.Tables.UserGroups domainGroup in domainGroups)
           {

             if (!string.IsNullOrEmpty(domainGroup.GroupName))
             {
                 if (domainGroup.GroupName.ToLower().Contains("admin".ToLower()))
                 {
                     IsInGroup = true;
                 }
                 if (IsInGroup)
                 {
                      rowGN = new TestRow(SdRptTbl.StatusType.Hidden, new object[] { new List<string> { SERVICEEntry.DisplayName, 
                           SERVICEEntry.LogonAs, domainGroup.GroupName } });
                 }
                 else
                 {
                    rowGN = new TestRow(SdRptTbl.StatusType.Debug1, new object[] { new List<string> { SERVICEEntry.DisplayName, 
                           SERVICEEntry.LogonAs, domainGroup.GroupName } });
                 }

                  LocalAdminGroupColTest.AddTestRow(rowGN);
             }
           
           }

           // No group name containing admin, or no named groups at all, produces the Error row
           // without columns.
           if (!IsInGroup)
           {
               LocalAdminGroupColTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error));
           }
           
           
           TestOut = LocalAdminGroupColTest;

           return RetStatus;
       }

      

    }
  }
}
