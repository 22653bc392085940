using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The rows of BEDB's Version table, copied as text by Sc_BEDbVersion.
    /// </summary>
    public class BEDB_VersionTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            BEDB_Version_vName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Version_vNumber_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Version_vDateTime_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Version_vNotes_LTH
        };

        private const String _tableName = "BEDB_VersionTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field BEDB_Version_vName_LTH { get { return (new Field(_tableName, Fields.BEDB_Version_vName_LTH)); } }
        public static Field BEDB_Version_vNumber_LTH { get { return (new Field(_tableName, Fields.BEDB_Version_vNumber_LTH)); } }
        public static Field BEDB_Version_vDateTime_LTH { get { return (new Field(_tableName, Fields.BEDB_Version_vDateTime_LTH)); } }
        public static Field BEDB_Version_vNotes_LTH { get { return (new Field(_tableName, Fields.BEDB_Version_vNotes_LTH)); } }
    }
}
