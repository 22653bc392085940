using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Ports opened in the Windows Firewall of the older interface, per profile. ServiceId is zero for
    /// a globally opened port and the UID of its service otherwise.
    /// </summary>
    public class WinFw1OpenPortsTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32)]
            ProfileI,

            [FieldEnum(FieldType.fstring)]
            Profile_LTHD,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            ServiceId,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fint32)]
            IpVersionI,

            [FieldEnum(FieldType.fstring)]
            IpVersion_LTHD,

            [FieldEnum(FieldType.fint32)]
            ScopeI,

            [FieldEnum(FieldType.fstring)]
            Scope_LTHD,

            [FieldEnum(FieldType.fstring)]
            RemoteAddresses_LTH,

            [FieldEnum(FieldType.fint32)]
            ProtocolI,

            [FieldEnum(FieldType.fstring)]
            Protocol_LTHD,

            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            Port,

            [FieldEnum(FieldType.fbool)]
            Enabled,

            [FieldEnum(FieldType.fbool)]
            BuiltIn
        };

        private const String _tableName = "WinFw1OpenPortsTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProfileI { get { return (new Field(_tableName, Fields.ProfileI)); } }
        public static Field Profile_LTHD { get { return (new Field(_tableName, Fields.Profile_LTHD)); } }
        public static Field ServiceId { get { return (new Field(_tableName, Fields.ServiceId)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field IpVersionI { get { return (new Field(_tableName, Fields.IpVersionI)); } }
        public static Field IpVersion_LTHD { get { return (new Field(_tableName, Fields.IpVersion_LTHD)); } }
        public static Field ScopeI { get { return (new Field(_tableName, Fields.ScopeI)); } }
        public static Field Scope_LTHD { get { return (new Field(_tableName, Fields.Scope_LTHD)); } }
        public static Field RemoteAddresses_LTH { get { return (new Field(_tableName, Fields.RemoteAddresses_LTH)); } }
        public static Field ProtocolI { get { return (new Field(_tableName, Fields.ProtocolI)); } }
        public static Field Protocol_LTHD { get { return (new Field(_tableName, Fields.Protocol_LTHD)); } }
        public static Field Port { get { return (new Field(_tableName, Fields.Port)); } }
        public static Field Enabled { get { return (new Field(_tableName, Fields.Enabled)); } }
        public static Field BuiltIn { get { return (new Field(_tableName, Fields.BuiltIn)); } }
    }
}
