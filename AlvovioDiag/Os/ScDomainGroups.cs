/*
 * Collects the domain groups of the logged-on workstation user into the domain groups table and
 * writes a grid view of them sorted by name, all inside one database transaction. Run calls
 * AddDomainGroups, which asks NetWkstaUserGetInfo for the logon server and user name and lists the
 * user's groups with NetUserGetGroups. It then queues one NetGroupGetInfo call per group on a
 * ten-thread pool. Worker threads append results to the shared _DomainGroups list under a lock,
 * while the calling thread polls the pool, advances the progress bar and checks for cancel. When
 * the pool finishes, every collected group is inserted as a row, and WriteView builds the view.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Os
{
    public class ScDomainGroups : Collector
    {
        [DllImport("Netapi32.dll", SetLastError = true)]
        private static extern int NetWkstaUserGetInfo(
        [In, MarshalAs(UnmanagedType.LPWStr)] string reserved,
        [In] int level,
        out IntPtr bufptr);

        [DllImport("Netapi32.dll", SetLastError = true)]
        private static extern int NetUserGetGroups(
        [In, MarshalAs(UnmanagedType.LPWStr)] string servername,
        [In, MarshalAs(UnmanagedType.LPWStr)] string username,
        [In] int level,
        out IntPtr bufptr,
        [In] uint prefmaxlen,
        out int entriesread,
        out int totalentries);

        [DllImport("Netapi32.dll", SetLastError = true)]
        private static extern int NetGroupGetInfo(
        [In, MarshalAs(UnmanagedType.LPWStr)] string servername,
        [In, MarshalAs(UnmanagedType.LPWStr)] string groupname,
        [In] int level,
        out IntPtr bufptr);

        [DllImport("Netapi32.dll", SetLastError = true)]
        private static extern int NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// Has a single string pointer, which is also the layout of the level 0 entries that
        /// NetUserGetGroups returns, so its marshaled size is the stride between entries in that
        /// buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct LOCALGROUP_USERS_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            internal string name;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct GROUP_INFO_2
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            internal string name;
            [MarshalAs(UnmanagedType.LPWStr)]
            internal string comment;
            internal UInt32 id;
            internal UInt32 attributes;
        }

        /// <summary>
        /// Only GetAttributeString reads these names. SE_GROUP_LOGON_ID covers two bits, and both
        /// must be set for it to be reported.
        /// </summary>
        private enum GroupAttributes : uint
        {
            SE_GROUP_MANDATORY = 0x00000001,
            SE_GROUP_ENABLED_BY_DEFAULT = 0x00000002,
            SE_GROUP_ENABLED = 0x00000004,
            SE_GROUP_OWNER = 0x00000008,
            SE_GROUP_USE_FOR_DENY_ONLY = 0x00000010,
            SE_GROUP_INTEGRITY = 0x00000020,
            SE_GROUP_INTEGRITY_ENABLED = 0x00000040,
            SE_GROUP_LOGON_ID = 0xC0000000,
            SE_GROUP_RESOURCE = 0x20000000
        }

        /// <summary>
        /// Runs inside one transaction. Only a cancel rolls it back here; any other exception is
        /// rolled back by ScriptCmd.OnExecute.
        /// </summary>
        public override Tables.SdCmdTbl.Status Run()
        {
            // The transaction spans both the row inserts and the view write, so a cancel rolls
            // back everything this command wrote.
            Sql.TransactionBegin(Db);

            try
            {
                AddDomainGroups();
            }
            catch (OperationCanceledException)
            {
                Sql.TransactionReset(Db);
                throw;
            }

            WriteView();

            Sql.TransactionEnd(Db);

            return Tables.SdCmdTbl.Status.Succeeded;
        }

        /// <summary>
        /// Built by AddDomainGroups before any worker starts and filled by the pool threads. Every
        /// read and write takes a lock on the list itself.
        /// </summary>
        private LinkedList<KeyValuePair<string, GROUP_INFO_2>> _DomainGroups;

        private void AddDomainGroups()
        {
            IntPtr bufPtr = IntPtr.Zero;
            int iEntriesRead = 0;
            int iTotalEntries = 0;
            // When cast to uint this becomes 0xFFFFFFFF, which NetApi treats as the largest
            // preferred length, so all entries come back in one buffer.
            int iMax = -1;

            string ssServerName;
            string ssUserName;
            // If NetWkstaUserGetInfo fails, both names are empty strings and are passed on
            // unchanged.
            AuthServerInfo(out ssServerName, out ssUserName);
            // The two leading backslashes form a UNC server name. This form goes to
            // NetGroupGetInfo and into each stored row's Server field.
            string servername = "\\\\" + ssServerName;
            int cr = NetUserGetGroups(ssServerName, ssUserName, 0, out bufPtr, (uint)iMax, out iEntriesRead, out iTotalEntries);
            if (cr == 0)
            {

                // The progress total is the number of groups listed. It advances only for groups
                // whose details were actually fetched.
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate, "Getting domain group information", iEntriesRead);
                LinkedList<LOCALGROUP_USERS_INFO_0> Result = new LinkedList<LOCALGROUP_USERS_INFO_0>();
                try
                {
                    // Now enumerate all the groups
                    for (long i = 0, j = bufPtr.ToInt64(); i < iEntriesRead; i++)
                    {
                        CheckForCancel();

                        Result.AddLast((LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure((System.IntPtr)j, typeof(LOCALGROUP_USERS_INFO_0)));
                        j += Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));
                    }

                    // Must exist before the first worker runs, because AddDomainGroup locks on and
                    // appends to this list.
                    _DomainGroups = new LinkedList<KeyValuePair<string,GROUP_INFO_2>>();

                    SymThreadPool tp = new SymThreadPool(10);

                    foreach (LOCALGROUP_USERS_INFO_0 localGroup in Result)
                    {
                        // Each delegate captures its own copy of the entry, so every queued call
                        // sees a distinct group.
                        LOCALGROUP_USERS_INFO_0 threadlocal_info = localGroup;

                        tp.Begin(delegate(SymThreadPool p) { AddDomainGroup(servername, threadlocal_info); });
                    }

                    try
                    {
                        // Polls every 250 ms until the pool reports done. i counts the results
                        // already shown, so each pass adds exactly one Increment per newly
                        // collected group.
                        for (int i = 0; !tp.Wait(250); )
                        {
                            CheckForCancel();

                            lock (_DomainGroups)
                            for (; i < _DomainGroups.Count; ++i)
                                App.Current.ProgressSubItem.Increment();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Stops the pool before the cancel propagates to Run. The finally block
                        // below then frees the group buffer.
                        tp.Cancel();
                        throw;
                    }

                    // Runs only after every worker has finished, so the list is complete. Row
                    // order follows the order in which workers finished, not the order of the
                    // listing.
                    lock (_DomainGroups)
                    {
                        foreach (var subgroup in _DomainGroups)
                        {
                            Sql<Tables.DomainGroupsTbl> dbms = new Sql<Tables.DomainGroupsTbl>(Db);
                            dbms.AddField(Tables.DomainGroupsTbl.Type_LTH, "Domain");
                            dbms.AddField(Tables.DomainGroupsTbl.Server_LTH, servername);
                            dbms.AddField(Tables.DomainGroupsTbl.Name_LTH, subgroup.Key);
                            dbms.AddField(Tables.DomainGroupsTbl.Comment_LTH, subgroup.Value.comment);
                            dbms.AddField(Tables.DomainGroupsTbl.GroupId_LTH, (long)subgroup.Value.id);
                            dbms.AddField(Tables.DomainGroupsTbl.AttributeI_LTH, (long)subgroup.Value.attributes);
                            dbms.AddField(Tables.DomainGroupsTbl.Attribute_LTH, GetAttributeString(subgroup.Value.attributes));
                            dbms.Insert(DbException.Throw.Yes);
                        }
                    }
                }
                finally
                {
                    // Frees the NetUserGetGroups buffer on every path after a successful call,
                    // including cancel and insert failures.
                    NetApiBufferFree(bufPtr);
                }
            }
        }

        private void AddDomainGroup(string servername, LOCALGROUP_USERS_INFO_0 info)
        {
            IntPtr subBufPtr = IntPtr.Zero;
            // Level 2 fills a GROUP_INFO_2. A non-zero result drops the group silently, so it gets
            // no row and no progress step.
            int subCr = NetGroupGetInfo(servername, info.name, 2, out subBufPtr);
            if (subCr == 0)
            {
                try
                {
                    GROUP_INFO_2 subgroup = new GROUP_INFO_2();
                    // The name and comment strings are copied into managed memory here, before the
                    // finally block frees the native buffer.
                    subgroup = (GROUP_INFO_2)Marshal.PtrToStructure(subBufPtr, typeof(GROUP_INFO_2));
                    lock (_DomainGroups)
                    {
                        _DomainGroups.AddLast(new KeyValuePair<string, GROUP_INFO_2>(info.name, subgroup));
                    }
                }
                finally
                {
                    NetApiBufferFree(subBufPtr);
                }
            }
        }

        private void WriteView()
        {
            // The view selects name, attribute text, server and comment from the rows inserted
            // above, sorted ascending by name.
            var SQLdbms = new Sql(Db, Tables.DomainGroupsTbl.ToString());
            SQLdbms.AddFields(Tables.DomainGroupsTbl.Name_LTH, Tables.DomainGroupsTbl.Attribute_LTH, Tables.DomainGroupsTbl.Server_LTH, Tables.DomainGroupsTbl.Comment_LTH);
            SQLdbms.AddOrderBy(Tables.DomainGroupsTbl.Name_LTH, Sql.OrderBy.Asc);
            SdvView view = new ScGridView(SQLdbms, Source, "Os_LT\\User_LT\\DomainGroups_LT");
            view.Write(Db);
        }

        private static void AuthServerInfo(out string servername, out string username)
        {
            IntPtr ptrInfo = new IntPtr();
            // Level 1 returns the user name, logon domain, other domains and logon server. Only
            // the first and last are used.
            int retval = NetWkstaUserGetInfo(null, 1, out ptrInfo);
            if (retval == 0)
            {
                WKSTA_USER_INFO_1 Info = new WKSTA_USER_INFO_1();
                Info = (WKSTA_USER_INFO_1)Marshal.PtrToStructure(ptrInfo, typeof(WKSTA_USER_INFO_1));
                servername = Info.LogonServer;
                username = Info.UserName;
                NetApiBufferFree(ptrInfo);
            }
            else
            {
                servername = string.Empty;
                username = string.Empty;
            }
        }
        private struct WKSTA_USER_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            internal string UserName;
            [MarshalAs(UnmanagedType.LPWStr)]
            internal string LogonDomain;
            [MarshalAs(UnmanagedType.LPWStr)]
            internal string OthDomains;
            [MarshalAs(UnmanagedType.LPWStr)]
            internal string LogonServer;
        };

        /// <summary>
        /// Enum.GetValues returns values in unsigned order, and a name is added when all of its
        /// bits are set. For example, 0x7 gives
        /// "SE_GROUP_MANDATORY,SE_GROUP_ENABLED_BY_DEFAULT,SE_GROUP_ENABLED", and 0 gives an empty
        /// string.
        /// </summary>
        private static string GetAttributeString(UInt32 iAttribute)
        {
            StringBuilder sb = new StringBuilder();

            foreach (UInt32 item in Enum.GetValues(typeof(GroupAttributes)))
            {
                if ((item & iAttribute) == item)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(Enum.GetName(typeof(GroupAttributes), item));
                }
            }
            return sb.ToString();
        }
    }
}
