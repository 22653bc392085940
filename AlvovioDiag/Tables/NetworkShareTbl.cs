using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per shared resource of this computer.
    /// </summary>
    public class NetworkShareTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Name_LTH,

            /// <summary>
            /// The share type bits as the server reports them; Type_LTHD is their text.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            TypeI,

            [FieldEnum(FieldType.fstring)]
            Type_LTHD,

            [FieldEnum(FieldType.fstring)]
            Remark_LTH,

            [FieldEnum(FieldType.fint32)]
            MaxConnections_LTH,

            [FieldEnum(FieldType.fint32)]
            Connections_LTH,

            [FieldEnum(FieldType.fstring)]
            Path_LTH
        };

        private const String _tableName = "NetworkShareTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field TypeI { get { return (new Field(_tableName, Fields.TypeI)); } }
        public static Field Type_LTHD { get { return (new Field(_tableName, Fields.Type_LTHD)); } }
        public static Field Remark_LTH { get { return (new Field(_tableName, Fields.Remark_LTH)); } }
        public static Field MaxConnections_LTH { get { return (new Field(_tableName, Fields.MaxConnections_LTH)); } }
        public static Field Connections_LTH { get { return (new Field(_tableName, Fields.Connections_LTH)); } }
        public static Field Path_LTH { get { return (new Field(_tableName, Fields.Path_LTH)); } }
    }
}
