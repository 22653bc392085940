/*
 * Checks whether the current user belongs to the SMSMSE Admins and SMSMSE Viewer groups, then, for
 * admins only, whether any of the user's groups has full control of the CMAF folder and registry
 * key. Group membership comes from the rows of the current-user groups table. Each membership
 * query also refills the shared UserGroups list with group SIDs, which both permission checks
 * later iterate, so Run depends on CheckUserGroup running first. Each check adds a single-column
 * test, and the permission checks fall back to an Info test when the object or its permission data
 * cannot be found.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;
using System.Security.AccessControl;

namespace Alvovio.Diag.Products {
  public class ChkUserGroups : Reporter {

    /// <summary>
    /// Group SIDs of the current user, rebuilt on each CheckCurrentUserGroups call and empty until
    /// the first call.
    /// </summary>
    private List<string> UserGroups;

    #region Public Properties
    public override string ShortName { get { return "SMSMSE"; } }

    public override SdProdScanTbl.CategoryType Category {
      get {
        return SdProdScanTbl.CategoryType.Configuration;
      }
    }

    public override string Overview { get { return string.Empty; } }


    public override string Problem { get { return string.Empty; } }

    public override string Title { get { return _Title; } }

    public override List<RptKb> RptKbList {

      get {

        ObjectName objName = new ObjectName(this,this.ShortName);

        List<RptKb> KbList = new List<RptKb>();

        KbList.Add(new RptKb("SMSMSEKbUserAuthorization_LT",objName,0,
          "User is unauthorized","TECH86549"));

        return KbList;

      }
    }
    #endregion

    #region Run

    public override SdCmdTbl.Status Run() {

      // The return value is the admin result, so the permission tests are skipped entirely for
      // non-admins.
      if (this.CheckUserGroup()) {
        this.CheckCMAFDirPermissions();
        this.CheckCMAFRegPermissions();
      }

      return SdCmdTbl.Status.ScanCmd;

    }


    #endregion


    #region Non public methods

    private bool CheckUserGroup() {


      // check status of Admin group
      bool isAdmin = this.CheckCurrentUserGroups("Admins");

      if (isAdmin) {

        AddTest(new RptTestSingleCol("SMSMSEAdmin",SdRptTbl.StatusType.Pass,"User is SMSMSE Admin"));
      }else {
        AddTest(new RptTestSingleCol("SMSMSEAdmin",SdRptTbl.StatusType.Error,"User is not SMSMSE Admin"));
      }


      // check status of viewer group
      bool isViewer = this.CheckCurrentUserGroups("Viewer");

      if (isViewer) {

        AddTest(new RptTestSingleCol("SMSMSEViewer",SdRptTbl.StatusType.Pass,"User is SMSMSE Viewer"));

      } else {

        AddTest(new RptTestSingleCol("SMSMSEViewer",SdRptTbl.StatusType.Warning,"User is not SMSMSE Viewer"));

      }

      // Admin membership gives Pass whether or not the user is a Viewer. Viewer without Admin is a
      // Warning, and neither is an Error; these last two share the unauthorized title.
      if (!isAdmin && !isViewer) {
        Status = SdRptTbl.StatusType.Error;
        _Title = "SMSMSEUnauthorizedUserGroup_LT";
      } else if (!isAdmin) {
        Status = SdRptTbl.StatusType.Warning;
        _Title = "SMSMSEUnauthorizedUserGroup_LT";
      } else {
        Status = SdRptTbl.StatusType.Pass;
        _Title = "SMSMSEAuthorizedUserGroup_LT";
      }

      if (isAdmin) {
        return true;
      }
      return false;

    }

    private bool CheckCurrentUserGroups(string type) {

      bool UserPart = false;

      // Because the list is replaced on each call, the permission checks see the SIDs gathered by
      // the last call, which is the Viewer query.
      UserGroups = new List<string>();

      try {

        Sql<CurrentUserGroupsTbl> sql = new Sql<CurrentUserGroupsTbl>(Db);

        sql.AddFields(CurrentUserGroupsTbl.AccountName_LTH, CurrentUserGroupsTbl.GroupSID_LTH);

        // Column 0 is the account name and column 1 is the group SID, in the order given to
        // AddFields.
        DataTable dataTable = sql.ExecuteRows(DbException.Throw.Always);

        string groupName = "SMSMSE " + type; // "SMSMSE Viewer"

        if ((dataTable != null) && (dataTable.Rows.Count > 0)) {

          foreach (DataRow row in dataTable.Rows) {

            UserGroups.Add(row[1].ToString());

            // This is a substring test, so any account name containing, for example, "SMSMSE
            // Admins" counts. Every row is scanned and all SIDs are collected, even after a match.
            if (row[0].ToString().Contains(groupName)) {
              UserPart = true;
            }
          }
        }
      } catch {
        // Any query failure is reported as not a member, so both group tests and the admin gate
        // treat it as missing membership.
        return false;
      }

      return UserPart;
    }

    private void CheckCMAFDirPermissions() {

      //get path of CMAF folder
      try {

        string path = FsRegMap.GetPath(Db,"SMSMSE.Folder.Cmaf");
        // The folder is looked up in the offline view, while the registry check uses the online
        // view.
        Os.DirectoryInfo cmafFolder = Os.DirectoryInfo.LookupByPath(Db,path,SystemView.Offline);


        if (cmafFolder != null && cmafFolder.HasPermissions) {

          /* create list of permission entries */
          DirectorySecurityDescriptor perms = DirectorySecurityDescriptor.Lookup(Db,cmafFolder.UID);

          // Passes as soon as one group SID has FullControl. The Error test is added only when
          // none of them do.
          foreach (string userGroup in UserGroups) {

            bool foundPostiveResults = perms.CheckPermissions(FileSystemRights.FullControl,userGroup);

            if (foundPostiveResults) {

              /* Writing recommendation to database */
              AddTest(new RptTestSingleCol("CmafDirPerm",Alvovio.Diag.Tables.SdRptTbl.StatusType.Pass,
                "CMAF folder has 'Full Control' permissions for user 'SMSMSE Admins'"));

              return;


            }
          }

          AddTest(new RptTestSingleCol("CmafDirPerm",Alvovio.Diag.Tables.SdRptTbl.StatusType.Error,
                "CMAF folder does not have 'Full Control' permissions for user 'SMSMSE Admins'"));
          return;
        }
      } catch (Exception) {
      }

      // Reached when the folder is missing, has no permission data, or a lookup throws.
      AddTest(new RptTestSingleCol("CmafDirPerm",SdRptTbl.StatusType.Info,
          "Sufficient data not available for this test"));

    }

    private void CheckCMAFRegPermissions() {

      //get path of CMAF registry key
      try {

        string path = SdProdVar.Get<string>(Db,"SMSMSE.CMaF.RegKey");

        DebugLog.Current.Write(DebugLog.EntryType.Info,"Cmaf reg path = " + path);
        StRegKey cmafRegistry = StRegKey.LookupByPath(Db,path,SystemView.Online);
        DebugLog.Current.Write(DebugLog.EntryType.Info,"got reg info");
        if (cmafRegistry != null && cmafRegistry.HasPermissions) {

          DebugLog.Current.Write(DebugLog.EntryType.Info,"Cmaf Reg key has permissions ");

          /* create list of permission entries */
          RegKeySecurityDescriptor perms = RegKeySecurityDescriptor.Lookup(Db,cmafRegistry.UID);

          DebugLog.Current.Write(DebugLog.EntryType.Info,"Got security Descriptor for cmaf Reg key, Permissions=");

          // Writes every permission entry to the debug log so that a failed check can be traced.
          foreach (string permission in perms.GetPermissions()) {
            DebugLog.Current.Write(DebugLog.EntryType.Info,permission);
          }

          foreach (string userGroup in UserGroups) {


            bool foundPostiveResults = perms.CheckPermissions(RegistryRights.FullControl,userGroup);

            if (foundPostiveResults) {

              /* Writing recommendation to database */
              AddTest(new RptTestSingleCol("CmafRegPerm",Alvovio.Diag.Tables.SdRptTbl.StatusType.Pass,
                "CMAF registry key  has 'Full Control' permissions for user 'SMSMSE Admins'"));

              return;


            }
          }


          AddTest(new RptTestSingleCol("CmafRegPerm",Alvovio.Diag.Tables.SdRptTbl.StatusType.Error,
                "CMAF registry key does not have 'Full Control' permissions for user 'SMSMSE Admins'"));
          return;
        }
      } catch (Exception ex) {
        DebugLog.Current.Write(DebugLog.EntryType.Error,ex.Message);
      }

      // Same fallback as the folder check; here any exception is logged before it is added.
      AddTest(new RptTestSingleCol("CmafRegPerm",SdRptTbl.StatusType.Info,
          "Sufficient data not available for this test"));

    }


    #endregion



    private string _Title = "SMSMSECurUserGroups_LT";



  }
}
