using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Services of the Windows Firewall older interface, per profile. The enum columns hold the enum
    /// numbers; UID_LTH links a service to its rows in WinFw1OpenPortsTbl.
    /// </summary>
    public class WinFw1Services : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32)]
            Profile_LTHD,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            UID_LTH,

            [FieldEnum(FieldType.fint32)]
            IpVersion_LTHD,

            [FieldEnum(FieldType.fint32)]
            ScopeI_LTHD,

            [FieldEnum(FieldType.fstring)]
            Scope_LTH,

            [FieldEnum(FieldType.fstring)]
            RemoteAddresses_LTH,

            [FieldEnum(FieldType.fbool)]
            Enabled_LTHD,

            [FieldEnum(FieldType.fbool)]
            Customized_LTHD,

            [FieldEnum(FieldType.fint32)]
            Type_LTHD
        };

        private const String _tableName = "WinFw1Services";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Profile_LTHD { get { return (new Field(_tableName, Fields.Profile_LTHD)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field UID_LTH { get { return (new Field(_tableName, Fields.UID_LTH)); } }
        public static Field IpVersion_LTHD { get { return (new Field(_tableName, Fields.IpVersion_LTHD)); } }
        public static Field ScopeI_LTHD { get { return (new Field(_tableName, Fields.ScopeI_LTHD)); } }
        public static Field Scope_LTH { get { return (new Field(_tableName, Fields.Scope_LTH)); } }
        public static Field RemoteAddresses_LTH { get { return (new Field(_tableName, Fields.RemoteAddresses_LTH)); } }
        public static Field Enabled_LTHD { get { return (new Field(_tableName, Fields.Enabled_LTHD)); } }
        public static Field Customized_LTHD { get { return (new Field(_tableName, Fields.Customized_LTHD)); } }
        public static Field Type_LTHD { get { return (new Field(_tableName, Fields.Type_LTHD)); } }
    }
}
