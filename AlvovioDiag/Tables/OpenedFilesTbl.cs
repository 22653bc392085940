using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Objects (files and other handles) that a process holds open.
    /// </summary>
    public class OpenedFilesTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            OwnerPID,

            [FieldEnum(FieldType.fint64)]
            HandleID_LTH,

            [FieldEnum(FieldType.fstring)]
            ObjectName_LTH,

            [FieldEnum(FieldType.fint32)]
            ObjectType_LTH
        };

        private const String _tableName = "OpenedFilesTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field OwnerPID { get { return (new Field(_tableName, Fields.OwnerPID)); } }
        public static Field HandleID_LTH { get { return (new Field(_tableName, Fields.HandleID_LTH)); } }
        public static Field ObjectName_LTH { get { return (new Field(_tableName, Fields.ObjectName_LTH)); } }
        public static Field ObjectType_LTH { get { return (new Field(_tableName, Fields.ObjectType_LTH)); } }
    }
}
