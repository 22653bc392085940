/*
 * Records the current Windows user's SID and whether that user belongs to the built-in
 * Administrators group, inside one transaction. Run stores the SID first, then checks membership
 * and saves it as the database variable IsUserLocalAdmin.
 */
using System;
using System.Windows.Markup;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using System.DirectoryServices;

namespace Alvovio.Diag.Os
{
    public class ScUserInfoBasic : Collector
    {
        public override Tables.SdCmdTbl.Status Run()
        {
            App.Current.ProgressSubItem.Reset(Progress.ModeType.Indeterminate, "Collecting User Information", 100);

            Sql.TransactionBegin(Db);

            AddUserSid();
            IsUserAdmin();

            Sql.TransactionEnd(Db);

            return Tables.SdCmdTbl.Status.Succeeded;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CheckTokenMembership([In] IntPtr TokenHandle, [In] Byte[] lpSid, out bool IsMember);

        private void AddUserSid()
        {
            WindowsIdentity myIdentity = WindowsIdentity.GetCurrent();
            new UserSid(myIdentity.User).Store(Db);
        }

        private void IsUserAdmin()
        {
            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            Byte[] sidBinary = new Byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBinary, 0);

            bool isAdmin = false;
            // A zero token handle makes CheckTokenMembership test the calling thread's
            // impersonation token, or the process token when there is none. On failure only a
            // message row is written.
            if (CheckTokenMembership(IntPtr.Zero, sidBinary, out isAdmin))
            {
                DbVar.Set<bool>(Db, "IsUserLocalAdmin", (bool)(isAdmin), Source);
            }
            else
            {
                TableRow.Write(Db, "ScUserInfoBasic: Function CheckTokenMembership failed");
            }
        }
    }
}
