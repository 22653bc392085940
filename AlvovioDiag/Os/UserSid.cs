using System;
using System.Security.Principal;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// One account SID with the domain and name it maps to, stored in UserSids.
    /// </summary>
    public class UserSid : TableRow<UserSid, UserSids>
    {
        [FieldProperty(typeof(UserSids), UserSids.Fields.SID_LTH)]
        public string Sid { get; set; }

        [FieldProperty(typeof(UserSids), UserSids.Fields.Domain_LTH)]
        public string Domain { get; set; }

        [FieldProperty(typeof(UserSids), UserSids.Fields.Name_LTH)]
        public string Name { get; set; }

        /// <summary>
        /// A System.Security.Principal.WellKnownSidType value when the SID is a well-known one,
        /// else -1.
        /// </summary>
        [FieldProperty(typeof(UserSids), UserSids.Fields.SidType_LTHD)]
        public int SidType { get; set; }

        public UserSid()
        {
        }

        /// <summary>
        /// Takes the SID and resolves its account name. A SID that does not translate keeps an
        /// empty domain and name.
        /// </summary>
        public UserSid(SecurityIdentifier sid)
        {
            Sid = sid.Value;
            Domain = string.Empty;
            Name = string.Empty;
            SidType = -1;
            foreach (WellKnownSidType type in Enum.GetValues(typeof(WellKnownSidType)))
            {
                try
                {
                    if (sid.IsWellKnown(type))
                    {
                        SidType = (int)type;
                        break;
                    }
                }
                catch (Exception) { }
            }
            try
            {
                // "DOMAIN\name"; a local well-known account may have no domain part.
                string account = ((NTAccount)sid.Translate(typeof(NTAccount))).Value;
                int slash = account.IndexOf('\\');
                if (slash >= 0)
                {
                    Domain = account.Substring(0, slash);
                    Name = account.Substring(slash + 1);
                }
                else
                {
                    Name = account;
                }
            }
            catch (Exception) { }
        }

        public void Store(Db db)
        {
            Write(db);
        }
    }
}
