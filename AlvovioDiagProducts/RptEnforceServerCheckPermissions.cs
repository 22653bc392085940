/*
 * Checks whether the account running the diagnostic holds three Windows user rights and full
 * control over several directories. The directories are the mapped install path, a directory read
 * from an environment variable, and the database home when a local database is flagged. Each check
 * adds its own test through AddTest. Run first resets the inherited Status to NoData, runs every
 * check in a fixed order, and then picks one of three title keys from the resulting Status. A
 * directory check tries the current user's SID first and then each stored group SID, stopping at
 * the first that passes. Run returns Success whenever it completes, so problems show only in the
 * tests and the title.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using System.IO;

namespace Alvovio.Diag.Products
{
    public class RptEnforceServerCheckPermissions : Reporter
    {
        string _Title = "EnforceServerChkPerms_LT";
        /// <summary>
        /// Cached SID string of the process's Windows identity. It stays null until CurrentUser is
        /// first read.
        /// </summary>
        string m_CurrentUser;
        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Product; }
        }
        public override string ShortName
        {
            get { return "Enforce"; }
        }

        public override string Overview
        {
            get { return String.Empty; }
        }

        public override string Problem
        {
            get { return String.Empty; }
        }

        public override string Title
        {
            get { return _Title; }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                List<RptKb> RptKbList = new List<RptKb>();
                ObjectName ObjectName = new ObjectName(this, "DLP");
                RptKbList.Add(new RptKb("EnforceKBChkPerms_LT", ObjectName, 0, "Page not found is returned when trying to login to the enforce server" ,"http://www.alvovio.com/business/support/index?page=content&id=TECH186418"));
                return RptKbList;
            }
        }

        public override SdCmdTbl.Status Run()
        {
            // Resetting Status before the checks makes the title choice below depend on this run.
            Status = SdRptTbl.StatusType.NoData;
            // Each call adds exactly one "UserRights" test, and a lookup error in one right does
            // not stop the checks that follow.
            CheckUserRight("SeServiceLogonRight");
            CheckUserRight("SeCreateTokenPrivilege");
            CheckUserRight("SeInteractiveLogonRight");
            // integrity check: tomcat installation dir
            string InstallDir = FsRegMap.GetPath(Db, "Enforce.InstallPath");
            CheckDirPermissions(InstallDir);
            string DriveLetter = Path.GetPathRoot(InstallDir);
            // temp dir path
            OsVarTbl.Get<string>(Db, OsVarTbl.VarType.EnvVar, "System", OsVarTbl.MatchType.Exact);
            string tempdir = OsVarTbl.Get<string>(Db, OsVarTbl.VarType.EnvVar, "System", OsVarTbl.MatchType.Exact);
            // A null lookup result skips this directory rather than producing a test for it.
            if (tempdir != null)
            {
                CheckDirPermissions(tempdir);
            }
            // integrity check on db dir if local db
            bool DBPresent = SdProdVar.Get<bool>(Db, "Enforce.DBPresent");
            // The database home is checked only when the product variable marks the database as
            // present locally.
            if(DBPresent)
            {
                // check for sql db dir
                string DBHome = FsRegMap.GetPath(Db, "Enforce.DBHome");
                CheckDirPermissions(DBHome);
            }
            // If Status holds none of these three values, _Title keeps its previous key.
            if (Status == SdRptTbl.StatusType.Pass)
            {
                _Title = "EnforceServerChkPerms_LT";
            }
            else if (Status == SdRptTbl.StatusType.Fail)
            {
                _Title = "EnforceServerChkPermsErr_LT";
            }
            else if (Status == SdRptTbl.StatusType.NoData)
            {
                _Title = "EnforceServerChkPermsNoData_LT";
            }
            return SdCmdTbl.Status.Success;
        }

        private void CheckUserRight(string UserRight)
        {
            string Message;
            SdRptTbl.StatusType Pass = SdRptTbl.StatusType.NoData;
            try
            {
                // The privilege lookup goes through Db with the right's name. A false result
                // becomes Fail and a true result becomes Pass.
                bool IsYes = LSAUserRights.CheckCurrentUserPrivilege(Db, UserRight);
                if (!IsYes)
                {
                    Pass = SdRptTbl.StatusType.Fail;
                    Message = "Current user does not have access to user right " + UserRight;
                }
                else
                {
                    Pass = SdRptTbl.StatusType.Pass;
                    Message = "Current user has access to user right  " + UserRight;
                }
                AddTest(new RptTestSingleCol("UserRights", Pass, Message));
            }
            catch (Exception e)
            {
                // An exception is reported as a NoData test carrying the exception message instead
                // of propagating out of Run.
                AddTest(new RptTestSingleCol("UserRights", SdRptTbl.StatusType.NoData, e.Message));
            }
        }

        private void CheckDirPermissions(string DirName)
        {
            // FullControl is the only right asked of the security descriptor, both for the user
            // SID and for each group SID.
            System.Security.AccessControl.FileSystemRights FSR = System.Security.AccessControl.FileSystemRights.FullControl;
            // This method has no try/catch, unlike CheckUserRight, so a failed directory or
            // descriptor lookup propagates out through Run.
            Os.DirectoryInfo Dir = Os.DirectoryInfo.LookupByPath(Db, DirName, SystemView.Current);
            DirectorySecurityDescriptor DirSecDesc = DirectorySecurityDescriptor.Lookup(Db, Dir.UID);
            bool Result = DirSecDesc.CheckPermissions(FSR, CurrentUser);
            if (Result == true)
            {
                AddTest(new RptTestSingleCol("DirPermissions", SdRptTbl.StatusType.Pass, "Current user has full access to directory " + DirName));
                return;
            }
            // Only the GroupSID column is selected, so row[0] in the loop is a group SID. Groups
            // are consulted only after the user's own SID fails.
            Sql<CurrentUserGroupsTbl> SqlCheck = new Sql<CurrentUserGroupsTbl>(Db);
            SqlCheck.AddFields(CurrentUserGroupsTbl.GroupSID_LTH);
            System.Data.DataTable DataTable = SqlCheck.ExecuteRows();
            foreach(System.Data.DataRow row in DataTable.Rows)
            {
                string SID = row[0].ToString();
                Result = DirSecDesc.CheckPermissions(FSR, SID);
                // you only need one group to have full permissions
                if (Result == true)
                {
                    AddTest(new RptTestSingleCol("DirPermissions", SdRptTbl.StatusType.Pass, "Current user has full access to directory " + DirName));
                    return;
                }
            }

            // Reached only when neither the user SID nor any group SID passed, which includes the
            // case where the group table returns no rows.
            AddTest(new RptTestSingleCol("DirPermissions", SdRptTbl.StatusType.Fail, "Current user does not have full access to directory " + DirName));
            return;
        }

        /// <summary>
        /// Reads WindowsIdentity.GetCurrent once and caches the SID string in m_CurrentUser. Later
        /// reads return the cached value, even if the thread's identity changes.
        /// </summary>
        public string CurrentUser
        {
            get
            {
                if (m_CurrentUser == null)
                {
                    System.Security.Principal.WindowsIdentity current = null;
                    current = System.Security.Principal.WindowsIdentity.GetCurrent();
                    m_CurrentUser = current.User.Value;
                    return m_CurrentUser;
                }
                else
                    return m_CurrentUser;
            }
        }
    }

}
