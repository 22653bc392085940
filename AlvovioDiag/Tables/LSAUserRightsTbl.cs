using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The local security policy's user rights: one row per right and account that holds it, as
    /// ScLSAUserRights reads them.
    /// </summary>
    public class LSAUserRightsTbl : Table
    {
        public enum Fields
        {
            /// <summary>
            /// Constant name of the right, e.g. "SeServiceLogonRight".
            /// </summary>
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Privilege_LTH,

            [FieldEnum(FieldType.fstring)]
            SID_LTH,

            /// <summary>
            /// "DOMAIN\name" of the SID; empty when the SID does not translate.
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            AccountName_LTH
        };

        private const String _tableName = "LSAUserRightsTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Privilege_LTH { get { return (new Field(_tableName, Fields.Privilege_LTH)); } }
        public static Field SID_LTH { get { return (new Field(_tableName, Fields.SID_LTH)); } }
        public static Field AccountName_LTH { get { return (new Field(_tableName, Fields.AccountName_LTH)); } }
    }
}
