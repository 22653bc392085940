using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per network adapter. Id_LTH is the adapter id the system gives it; NicIpTbl rows refer
    /// to it.
    /// </summary>
    public class NicTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Id_LTH,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fstring)]
            Description_LTH,

            [FieldEnum(FieldType.fstring)]
            TypeOfNic_LTH,

            [FieldEnum(FieldType.fstring)]
            Mac_LTH,

            /// <summary>
            /// Holds a System.Net.NetworkInformation.OperationalStatus value; Status_LTHD is its text.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            StatusI,

            [FieldEnum(FieldType.fstring)]
            Status_LTHD,

            [FieldEnum(FieldType.fint64)]
            Speed_LTH,

            [FieldEnum(FieldType.fstring)]
            DnsSuffix_LTH
        };

        private const String _tableName = "NicTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Id_LTH { get { return (new Field(_tableName, Fields.Id_LTH)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field Description_LTH { get { return (new Field(_tableName, Fields.Description_LTH)); } }
        public static Field TypeOfNic_LTH { get { return (new Field(_tableName, Fields.TypeOfNic_LTH)); } }
        public static Field Mac_LTH { get { return (new Field(_tableName, Fields.Mac_LTH)); } }
        public static Field StatusI { get { return (new Field(_tableName, Fields.StatusI)); } }
        public static Field Status_LTHD { get { return (new Field(_tableName, Fields.Status_LTHD)); } }
        public static Field Speed_LTH { get { return (new Field(_tableName, Fields.Speed_LTH)); } }
        public static Field DnsSuffix_LTH { get { return (new Field(_tableName, Fields.DnsSuffix_LTH)); } }
    }
}
