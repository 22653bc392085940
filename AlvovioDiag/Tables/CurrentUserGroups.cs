/*
 * A row type for CurrentUserGroupsTbl whose two string properties map by attribute to the
 * GroupSID_LTH and AccountName_LTH columns. IsSIDPresent uses the inherited Lookup to ask whether
 * any row holds a given group SID.
 */
using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Tables
{
    public class CurrentUserGroups: TableRow<CurrentUserGroups, CurrentUserGroupsTbl>
    {
        [FieldProperty(typeof(CurrentUserGroupsTbl), CurrentUserGroupsTbl.Fields.GroupSID_LTH)]
        public string GroupSID{get; set;}

        [FieldProperty(typeof(CurrentUserGroupsTbl), CurrentUserGroupsTbl.Fields.AccountName_LTH)]
        public string AccountName{get; set;}

        /// <summary>
        /// Both properties start as empty strings rather than null.
        /// </summary>
        public CurrentUserGroups()
        {
            this.GroupSID = String.Empty;
            this.AccountName = String.Empty;
        }

        public CurrentUserGroups(string groupSid, string accountName)
        {
            this.GroupSID = groupSid;
            this.AccountName = accountName;
        }

        public static Boolean IsSIDPresent(Db db, String sid)
        {
            Boolean rtn = false;
            // The filter matches rows whose GroupSID_LTH equals the given SID exactly.
            SqlWhere whereClause = new SqlWhere();
            whereClause.And(CurrentUserGroupsTbl.GroupSID_LTH, SqlWhere.Operator.Equal, sid);
            try
            {
                // Any non-null row counts as a match. A NullReferenceException during the lookup
                // is treated as no match, so the method returns false instead of throwing.
                if(CurrentUserGroups.Lookup(db, whereClause) != null)
                    rtn = true;
            }
            catch(NullReferenceException)
            {
                //table contains no data
            }
            return rtn;
        }
    };
}
