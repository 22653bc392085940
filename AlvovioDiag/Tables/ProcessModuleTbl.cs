using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per module loaded in a collected process. ProcessIDFK holds the process id of the
    /// ProcessTbl row and FileUidFK the file row of the module.
    /// </summary>
    public class ProcessModuleTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            ProcessIDFK,

            [FieldEnum(FieldType.fstring)]
            ModuleName_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            FileUidFK
        };

        private const String _tableName = "ProcessModuleTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProcessIDFK { get { return (new Field(_tableName, Fields.ProcessIDFK)); } }
        public static Field ModuleName_LTH { get { return (new Field(_tableName, Fields.ModuleName_LTH)); } }
        public static Field FileUidFK { get { return (new Field(_tableName, Fields.FileUidFK)); } }
    }
}
