/*
 * Gathers the group memberships of user accounts from Active Directory and from the local machine,
 * and stores one row per group in the user groups table. GroupFunctions wraps the two sources: an
 * LDAP search on sAMAccountName that reads memberOf, and NetUserGetLocalGroups. ScUserGroups calls
 * Collect on each of its ScGroupUserName items and passes itself, so rows go into its database.
 * Each item splits its name into a domain, account id and qualified name before writing both
 * lists. ScServiceUserGroups feeds this path from services: it gathers the distinct logon accounts
 * of its listed services, other than the system host accounts, and runs an ScUserGroups built from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvovio.Diag.Framework;
using System.Windows.Markup;
using System.DirectoryServices;
using Alvovio.Diag.Tables;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Alvovio.Diag.Framework.WinApi;
using System.Diagnostics;
using System.ServiceProcess;
using System.Management;

namespace Alvovio.Diag.Os
{
    public class GroupFunctions
    {
        /// <summary>
        /// The flag value passed to NetUserGetLocalGroups so that groups the user belongs to
        /// through other groups are listed too.
        /// </summary>
        public int LG_INCLUDE_INDIRECT = 1;
        //
        // Published API
        //

        [DllImport("Netapi32.dll", SetLastError = true)]
        public static extern int NetUserGetLocalGroups(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            [MarshalAs(UnmanagedType.LPWStr)] string username,
            int level,
            int flags,
            out IntPtr bufptr,
            int prefmaxlen,
            out int entriesread,
            out int totalentries);

        [DllImport("Netapi32.dll", SetLastError = true)]
        public static extern int NetApiBufferFree(IntPtr Buffer);

        //
        //Local structures
        //

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOCALGROUP_USERS_INFO_0
        {
            /// <summary>
            /// One native string pointer per entry. Its marshaled size is the step between entries
            /// in the returned buffer.
            /// </summary>
            public string groupname;
        }

        //******
        // Name: ParseGroupNameFromLDAPString
        // Description: Extracts the group name from an LDAP distinguished name
        //******
        private string ParseGroupNameFromLDAPString(string inGroupName)
        {
            string groupName = "";
            // Drops the first three characters and cuts at the first ",OU" or ",CN". For example,
            // "CN=Admins,OU=Groups,DC=example" gives "Admins", while "CN=Foo,DC=example" matches
            // neither and returns "".
            try
            {
                // remove "CN=" at the beginning of each group name
                string tempName = inGroupName.Remove(0, 3);
                // strip the group name out of the LDAP path
                if (tempName.Contains(",OU"))
                {
                    groupName = tempName.Substring(0, tempName.IndexOf(",OU"));
                }
                // Checked after ",OU", so when both appear, the cut at ",CN" decides the result.
                if (tempName.Contains(",CN"))
                {
                    groupName = tempName.Substring(0, tempName.IndexOf(",CN"));
                }
            }
            catch (Exception exception)
            {
                // An input shorter than three characters throws here. The error is logged to a
                // freshly opened database and "" is returned.
                using (Db Db = App.Current.Sdb.OpenDb(new ObjectName()))
                    new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, "Exception Caught in ParseGroupNameFromLDAPString(): " + exception.ToString() + " groupName : " + inGroupName).Write(Db);
            }
            return groupName;
        }

        /// <summary>
        /// Escapes the LDAP filter special characters as backslash plus two hex digits. For
        /// example, "a*b" becomes "a\2ab". Null is returned as null.
        /// </summary>
        private static string EscapeLdapFilter(string value)
        {
            if (value == null)
                return value;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        //******
        // Name: GetDomainGroups
        // Description: Attempts to retrieve domain group membership using .NET classes
        //      in the following order:
        //          - determines the domain from the domain suffix
        //          - searches AD for the userid and returns the groups
        //******
        public List<string> GetDomainGroups(string UserName)
        {
            List<string> groupList = new List<string>();
            try
            {
                // get the domain name from the environment
                string domainName = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
                // A bare account name keeps the USERDNSDOMAIN domain. "DOM\acct" gives domain DOM
                // and uid acct, and any text after a second backslash is ignored.
                string uid = UserName;
                if (UserName.Contains(@"\"))
                {
                    string[] virtualPath = UserName.Split(new string[] { @"\" }, StringSplitOptions.None);
                    domainName = virtualPath[0];
                    uid = virtualPath[1];
                }
                if (UserName.Contains("@"))
                {
                    string[] tempUserName = UserName.Split(new string[] { "@" }, StringSplitOptions.None);
                    domainName = DomainUser.ResolveDomainFromUPN(UserName);
                    uid = tempUserName[0];
                }


                // Binds to the domain as a whole and searches for the escaped uid. Only the first
                // match is used.
                DirectoryEntry dirEntry = new DirectoryEntry(string.Format("LDAP://{0}", domainName));
                DirectorySearcher mySearcher = new DirectorySearcher(dirEntry,
                                                string.Format("(sAMAccountName={0})", EscapeLdapFilter(uid)));

                SearchResult result = mySearcher.FindOne();
                if (result != null)
                {
                    DirectoryEntry user = new DirectoryEntry(result.Path);

                    // get groups for the user
                    PropertyValueCollection adGroups = user.Properties["memberOf"];

                    // One entry per memberOf value, each reduced to its leading common name.
                    // Values that fail to parse add "".
                    foreach (string group in adGroups)
                    {
                        groupList.Add(ParseGroupNameFromLDAPString(group.ToString()));
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a null UserName or an unreachable domain, is logged, and
                // the groups gathered so far are returned.
                using (Db Db = App.Current.Sdb.OpenDb(new ObjectName()))
                    new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, "Exception Caught in GetDomainGroups(): " + exception.ToString()).Write(Db);
            }
            return groupList;
        }

        //******
        // Name: GetUserLocalGroups
        // Description: Get Local Group Names for the user.
        //******
        public List<string> GetUserLocalGroups(string ServerName, string Username, int Flags)
        {
            List<string> GroupList = new List<string>();
            int entriesread;
            int totalentries;
            IntPtr pBuffer;

            // The result code is ignored and only entriesread is checked. With a 1024-byte
            // preferred size, entriesread can be smaller than totalentries, and only the returned
            // entries are copied.
            NetUserGetLocalGroups(ServerName, Username, 0, Flags, out pBuffer, 1024, out entriesread, out totalentries);

            if (entriesread > 0)
            {
                LOCALGROUP_USERS_INFO_0[] info = new LOCALGROUP_USERS_INFO_0[entriesread];
                IntPtr iter = pBuffer;

                for (int i = 0; i < entriesread; i++)
                {
                    info[i] = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(iter, typeof(LOCALGROUP_USERS_INFO_0));
                    // Moves the pointer on by one entry size, using a 64-bit add so it works in
                    // both 32- and 64-bit processes.
                    iter = (IntPtr)((long)iter + Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0)));
                    GroupList.Add(info[i].groupname);
                }

                // Frees the native buffer only after every name has been copied into the list.
                NetApiBufferFree(pBuffer);
            }

            return GroupList;
        }
    }

    [ContentProperty("Services")]
    public class ScServiceUserGroups : Collector
    {
        /// <summary>
        /// Lowercase fragments matched as substrings of the lowercased logon name. For example, "NT
        /// AUTHORITY\NetworkService" contains "networkservice" and is skipped.
        /// </summary>
        public const string WIN_LSA = "localsystem";
        public const string WIN_NSA = "networkservice";
        public const string WIN_LSS = "localservice";

        public List<ScService> Services { get; private set; }

        /// <summary>
        /// Holds lowercased account names with no duplicates, built by Run from the services' logon
        /// accounts.
        /// </summary>
        private List<string> UserList { get; set; }

        public ScServiceUserGroups()
        {
            // A new GUID name for each instance. Run gives the same name to the ScUserGroups it
            // launches.
            Name = Guid.NewGuid().ToString();
            UserList = new List<string>();
            Services = new List<ScService>();
        }

        /// <summary>
        /// Empties both lists when the object is finalized.
        /// </summary>
        ~ScServiceUserGroups()
        {
            Services.Clear();
            UserList.Clear();
        }

        public override Tables.SdCmdTbl.Status Run()
        {
            try
            {
                // Get the Users for the services
                foreach (ScService ss in Services)
                {
                    Tables.Service service = null;
                    // Services that Tables.Service.Lookup cannot find in this database are skipped
                    // without a log entry.
                    service = Tables.Service.Lookup(Db, ss.ServiceName);
                    if (service != null)
                    {
                        string logonUser = service.LogonAs;
                        // Skip System host accounts
                        if (!string.IsNullOrEmpty(logonUser))
                            if (!logonUser.ToLower().Contains(ScServiceUserGroups.WIN_LSA) &&
                                !logonUser.ToLower().Contains(ScServiceUserGroups.WIN_NSA) &&
                                !logonUser.ToLower().Contains(ScServiceUserGroups.WIN_LSS))
                            {
                                // Comparing lowercased names means "SVC" and "svc" produce one
                                // entry and one lookup.
                                if (!UserList.Contains(logonUser.ToLower()))
                                    UserList.Add(logonUser.ToLower());
                            }
                    }
                }

                // For each user look up the groups
                ScUserGroups userGroups = new ScUserGroups();
                // When no account qualifies, no ScUserGroups command is run and the result is
                // still Succeeded.
                if (UserList.Count > 0)
                {
                    foreach (string name in UserList)
                    {
                        ScGroupUserName UserName = new ScGroupUserName();
                        UserName.UserName = name;
                        userGroups.UserNames.Add(UserName);
                    }

                    userGroups.Name = Name;
                    // Each name becomes one ScGroupUserName, and the whole set is passed to
                    // DirectCmd under this command's name.
                    userGroups.DirectCmd(new ObjectName(this), Name, null);
                }
            }
            catch (Exception exception)
            {
                // Any exception from lookup or dispatch is logged, and the command reports Failed.
                Sql.TransactionRollBack(Db);
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, exception.ToString()));
                return Tables.SdCmdTbl.Status.Failed;
            }

            return Tables.SdCmdTbl.Status.Succeeded;
        }
    }


    public class ScGroupUserName : ScriptItem
    {
        public string UserName { get; set; }
        /// <summary>
        /// Created in the constructor and used for both the domain and the local group lookups.
        /// </summary>
        GroupFunctions GroupFuncs;
        /// <summary>
        /// Read by ScUserGroups.Run after Collect. It is set to Failed if any insert fails and to
        /// Succeeded otherwise.
        /// </summary>
        public Tables.SdCmdTbl.Status _CmdStatus = Tables.SdCmdTbl.Status.WaitingToRun;
        /// <summary>
        /// The collector whose Db receives the rows and whose Log records insert errors. Collect
        /// sets it, so WriteGroupsToDb works only after Collect has started.
        /// </summary>
        Collector _scriptCmd;

        public ScGroupUserName()
        {
            GroupFuncs = new GroupFunctions();
        }

        /// <summary>
        /// Errors are logged per group and the loop goes on. A failed insert leaves the status
        /// Failed; otherwise it ends as Succeeded.
        /// </summary>
        private void WriteGroupsToDb(string _UserName, string _DomainName, List<string> _GroupList, string _GroupType, string _LocalSystemName)
        {
            foreach (string group in _GroupList)
            {
                try
                {
                    // Each group becomes one row tagged with the account id, domain, group type
                    // and computer name.
                    Sql<Tables.UserGroupsTbl> memberOf = new Sql<Tables.UserGroupsTbl>(_scriptCmd.Db);
                    memberOf.AddField(Tables.UserGroupsTbl.GroupName_LTH, group);
                    memberOf.AddField(Tables.UserGroupsTbl.DomainName_LTH, _DomainName);
                    memberOf.AddField(Tables.UserGroupsTbl.UserName_LTH, _UserName);
                    memberOf.AddField(Tables.UserGroupsTbl.GroupType_LTHD, _GroupType);
                    memberOf.AddField(Tables.UserGroupsTbl.LocalSystemName_LTH, _LocalSystemName);
                    memberOf.Insert(DbException.Throw.Yes);
                    
                }
                catch (Exception exception)
                {
                    _CmdStatus = Tables.SdCmdTbl.Status.Failed;
                    _scriptCmd.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Informational, "Exception Caught: " + exception.ToString() + '\n' + exception.StackTrace));
                }
            }
            // Because the status is kept on the instance, a failure in the domain pass stays
            // Failed through the local pass of the same Collect.
            if (_CmdStatus != Tables.SdCmdTbl.Status.Failed)
                _CmdStatus = Tables.SdCmdTbl.Status.Succeeded;
        }

        public void Collect(Collector scriptCmd)
        {
            try
            {
                // Stored first, because both WriteGroupsToDb calls below depend on it.
                _scriptCmd = scriptCmd;

                if (string.IsNullOrEmpty(UserName))
                {
                    UserName = Environment.GetEnvironmentVariable("UserName");
                }
                // The placeholder %UserName% is replaced with the current login name.
                if (UserName.ToLower() == "%username%")
                {
                    // An empty name or the literal "%UserName%" in any case resolves to the
                    // account in the UserName environment variable.
                    UserName = Environment.GetEnvironmentVariable("UserName");
                }

                // Used as the server for the local group query and as the LocalSystemName on every
                // row.
                string computerName = Environment.GetEnvironmentVariable("ComputerName");
                string serverName = UserName;
                string uid = UserName;

                // These will be updated from contents of UserName
                string domainName = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
                // Off a domain, the computer name stands in as the domain, so the default
                // qualified name is "COMPUTER\acct".
                if (String.IsNullOrEmpty(domainName))
                    domainName = computerName;

                // The server value is the qualified account name passed as username to
                // NetUserGetLocalGroups. A name that already has a backslash is passed as it is.
                serverName = string.Format(@"{0}\{1}", domainName, UserName); ;

                // A UPN keeps only its part before "@" as uid, and the qualified name becomes the
                // resolved domain plus that part.
                if (UserName.Contains("@"))
                {
                    string[] tempUserName = UserName.Split(new string[] { "@" }, StringSplitOptions.None);
                    domainName = DomainUser.ResolveDomainFromUPN(UserName);
                    serverName = string.Format(@"{0}\{1}", domainName, tempUserName[0]);
                    uid = tempUserName[0];
                }
                // Checked last, so a name with a backslash overrides earlier choices and is passed
                // on unchanged as the qualified name.
                if (UserName.Contains(@"\"))
                {
                    domainName = UserName.Split(new string[] { @"\" }, StringSplitOptions.None)[0];
                    uid = UserName.Split(new string[] { @"\" }, StringSplitOptions.None)[1];
                    serverName = UserName;
                }

                List<string> domainGroups = new List<string>();
                // Gets the raw UserName, not uid, because GetDomainGroups does its own splitting
                // of backslash and UPN forms.
                domainGroups = GroupFuncs.GetDomainGroups(UserName);
                WriteGroupsToDb(uid, domainName, domainGroups, "Domain_Lt", computerName);

                List<string> localGroups = new List<string>();
                // The qualified name goes to NetUserGetLocalGroups as the user, queried on this
                // computer with indirect memberships included.
                localGroups = GroupFuncs.GetUserLocalGroups(computerName, serverName, GroupFuncs.LG_INCLUDE_INDIRECT);
                WriteGroupsToDb(uid, domainName, localGroups, "Local_Lt", computerName);
                localGroups.Clear();
                domainGroups.Clear();
            }
            catch (Exception exception)
            {
                // Any failure inside Collect is logged to a freshly opened database and does not
                // reach ScUserGroups.Run. The status keeps whatever value it had.
                using (Db Db = App.Current.Sdb.OpenDb(new ObjectName()))
                    new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, "Exception Caught in Collect(): " + exception.ToString()).Write(Db);
            }
        }
    }

    [ContentProperty("UserNames")]
    public class ScUserGroups : Collector
    {
        /// <summary>
        /// The user entries this collector processes in order, one Collect call each.
        /// </summary>
        public List<ScGroupUserName> UserNames { get; private set; }
        protected override bool AddNameToSource { get { return true; } }
        private Tables.SdCmdTbl.Status _CmdStatus = Tables.SdCmdTbl.Status.WaitingToRun;

        public ScUserGroups()
        {
            UserNames = new List<ScGroupUserName>();
        }

        ~ScUserGroups()
        {
            UserNames.Clear();
        }

        public override Tables.SdCmdTbl.Status Run()
        {
            foreach (ScGroupUserName userName in UserNames)
            {
                try
                {
                    userName.Collect(this);
                    // Each user overwrites the result, so the last user's status is the one
                    // returned. For example, a failed first user followed by a successful second
                    // gives Succeeded.
                    _CmdStatus = userName._CmdStatus;

                }
                catch (Exception exception)
                {
                    _CmdStatus = Tables.SdCmdTbl.Status.Failed;
                    CmdLogEntry logEntry = new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, "Exception Caught in Run(): " + exception.ToString());
                    Log(logEntry);
                }
            }
            // An empty UserNames list leaves WaitingToRun, which is turned into Succeeded.
            if (_CmdStatus == Tables.SdCmdTbl.Status.WaitingToRun)
                _CmdStatus = Tables.SdCmdTbl.Status.Succeeded;  // Force exit on Empty Objects.
             
            return _CmdStatus;
        }
    }
}
