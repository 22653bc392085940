using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Rules of the Windows Firewall with Advanced Security. ServiceRule_LTH marks the rules of the
    /// service restriction (service hardening) apart from the normal rules.
    /// </summary>
    public class WinFw2Rules : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fbool, FieldIndex.Index)]
            ServiceRule_LTH,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fstring)]
            Description_LTH,

            [FieldEnum(FieldType.fstring)]
            ApplicationName_LTH,

            [FieldEnum(FieldType.fstring)]
            ServiceName_LTH,

            [FieldEnum(FieldType.fint32)]
            Protocol_LTH,

            [FieldEnum(FieldType.fstring)]
            LocalPorts_LTH,

            [FieldEnum(FieldType.fstring)]
            RemotePorts_LTH,

            [FieldEnum(FieldType.fstring)]
            LocalAddresses_LTH,

            [FieldEnum(FieldType.fstring)]
            RemoteAddresses_LTH,

            [FieldEnum(FieldType.fstring)]
            IcmpTypesAndCodes_LTH,

            [FieldEnum(FieldType.fint32)]
            DirectionI,

            [FieldEnum(FieldType.fstring)]
            Direction_LTHD,

            [FieldEnum(FieldType.fstring)]
            Interfaces_LTH,

            [FieldEnum(FieldType.fstring)]
            InterfaceTypes_LTH,

            [FieldEnum(FieldType.fbool)]
            Enabled_LTH,

            [FieldEnum(FieldType.fstring)]
            Grouping_LTH,

            /// <summary>
            /// NetFwProfileType2 bits of the profiles the rule applies to.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            ProfilesI,

            [FieldEnum(FieldType.fbool)]
            EdgeTraversal_LTH,

            [FieldEnum(FieldType.fint32)]
            ActionI,

            [FieldEnum(FieldType.fstring)]
            Action_LTHD
        };

        private const String _tableName = "WinFw2Rules";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ServiceRule_LTH { get { return (new Field(_tableName, Fields.ServiceRule_LTH)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field Description_LTH { get { return (new Field(_tableName, Fields.Description_LTH)); } }
        public static Field ApplicationName_LTH { get { return (new Field(_tableName, Fields.ApplicationName_LTH)); } }
        public static Field ServiceName_LTH { get { return (new Field(_tableName, Fields.ServiceName_LTH)); } }
        public static Field Protocol_LTH { get { return (new Field(_tableName, Fields.Protocol_LTH)); } }
        public static Field LocalPorts_LTH { get { return (new Field(_tableName, Fields.LocalPorts_LTH)); } }
        public static Field RemotePorts_LTH { get { return (new Field(_tableName, Fields.RemotePorts_LTH)); } }
        public static Field LocalAddresses_LTH { get { return (new Field(_tableName, Fields.LocalAddresses_LTH)); } }
        public static Field RemoteAddresses_LTH { get { return (new Field(_tableName, Fields.RemoteAddresses_LTH)); } }
        public static Field IcmpTypesAndCodes_LTH { get { return (new Field(_tableName, Fields.IcmpTypesAndCodes_LTH)); } }
        public static Field DirectionI { get { return (new Field(_tableName, Fields.DirectionI)); } }
        public static Field Direction_LTHD { get { return (new Field(_tableName, Fields.Direction_LTHD)); } }
        public static Field Interfaces_LTH { get { return (new Field(_tableName, Fields.Interfaces_LTH)); } }
        public static Field InterfaceTypes_LTH { get { return (new Field(_tableName, Fields.InterfaceTypes_LTH)); } }
        public static Field Enabled_LTH { get { return (new Field(_tableName, Fields.Enabled_LTH)); } }
        public static Field Grouping_LTH { get { return (new Field(_tableName, Fields.Grouping_LTH)); } }
        public static Field ProfilesI { get { return (new Field(_tableName, Fields.ProfilesI)); } }
        public static Field EdgeTraversal_LTH { get { return (new Field(_tableName, Fields.EdgeTraversal_LTH)); } }
        public static Field ActionI { get { return (new Field(_tableName, Fields.ActionI)); } }
        public static Field Action_LTHD { get { return (new Field(_tableName, Fields.Action_LTHD)); } }
    }
}
