using System;
using System.Collections.Generic;
using System.Security.Principal;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One account holding one user right, stored in LSAUserRightsTbl. The checks read the rights
    /// ScLSAUserRights collected; an account counts only for the rights given to it directly.
    /// </summary>
    public class LSAUserRights : TableRow<LSAUserRights, LSAUserRightsTbl>
    {
        [FieldProperty(typeof(LSAUserRightsTbl), LSAUserRightsTbl.Fields.Privilege_LTH)]
        public string Privilege { get; set; }

        [FieldProperty(typeof(LSAUserRightsTbl), LSAUserRightsTbl.Fields.SID_LTH)]
        public string Sid { get; set; }

        [FieldProperty(typeof(LSAUserRightsTbl), LSAUserRightsTbl.Fields.AccountName_LTH)]
        public string AccountName { get; set; }

        public LSAUserRights()
        {
        }

        public LSAUserRights(string privilege, string sid, string accountName)
        {
            Privilege = privilege;
            Sid = sid;
            AccountName = accountName;
        }

        /// <summary>
        /// True when the account holds the right. The account is a logon name as services show it:
        /// "LocalSystem", ".\name", "DOMAIN\name" or a bare name such as "LOCAL SERVICE". It is
        /// matched by its SID when the name translates, else by name.
        /// </summary>
        public static bool CheckUserPrivilege(Db db, string user, string right)
        {
            string sid = AccountSid(user);
            foreach (LSAUserRights row in Holders(db, right))
            {
                if (sid != null && sid.Equals(row.Sid, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (IsSameAccount(user, row.AccountName))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the account running this program, or one of its groups, holds the right.
        /// </summary>
        public static bool CheckCurrentUserPrivilege(Db db, string right)
        {
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            List<string> sids = new List<string>();
            if (current.User != null)
                sids.Add(current.User.Value);
            if (current.Groups != null)
            {
                foreach (IdentityReference group in current.Groups)
                    sids.Add(group.Value);
            }
            foreach (LSAUserRights row in Holders(db, right))
            {
                if (sids.Exists(s => s.Equals(row.Sid, StringComparison.OrdinalIgnoreCase)))
                    return true;
            }
            return false;
        }

        static ICollection<LSAUserRights> Holders(Db db, string right)
        {
            SqlWhere where = new SqlWhere();
            where.And(LSAUserRightsTbl.Privilege_LTH, SqlWhere.Operator.Equal, right);
            return LookupList(db, where);
        }

        /// <summary>
        /// The SID of a logon name, or null when it does not translate on this machine.
        /// </summary>
        static string AccountSid(string user)
        {
            if (string.IsNullOrEmpty(user))
                return null;
            try
            {
                if (user.Equals("LocalSystem", StringComparison.OrdinalIgnoreCase))
                    return new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).Value;
                return new NTAccount(LocalName(user)).Translate(typeof(SecurityIdentifier)).Value;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// ".\name" means an account of this computer.
        /// </summary>
        static string LocalName(string user)
        {
            if (user.StartsWith(@".\"))
                return Environment.MachineName + user.Substring(1);
            return user;
        }

        /// <summary>
        /// "DOMAIN\name" equals the stored name; a bare name equals the name part of it.
        /// </summary>
        static bool IsSameAccount(string user, string accountName)
        {
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(accountName))
                return false;
            user = LocalName(user);
            if (user.Equals(accountName, StringComparison.OrdinalIgnoreCase))
                return true;
            int slash = accountName.LastIndexOf('\\');
            return user.IndexOf('\\') < 0 && slash >= 0
                && user.Equals(accountName.Substring(slash + 1), StringComparison.OrdinalIgnoreCase);
        }
    }
}
