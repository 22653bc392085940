using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Backup-to-disk devices of this media server as Sc_BEDbBtoD reads them from BEDB: one row per
    /// device folder. The sizes are the megabyte counts BEDB stores.
    /// </summary>
    public class BEDB_BtoDTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            BEDB_BtoD_BtoDUID_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_BtoD_DevName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_BtoD_DevPath_LTH,

            [FieldEnum(FieldType.fint32)]
            BEDB_BtoD_MaxFileSz_LTH,

            [FieldEnum(FieldType.fint32)]
            BEDB_BtoD_MaxBUSets_LTH,

            [FieldEnum(FieldType.fint32)]
            BEDB_BtoD_DiskReserve_LTH,

            [FieldEnum(FieldType.fint32)]
            BEDB_BtoD_MaxConcurrent_LTH,

            [FieldEnum(FieldType.fbool)]
            BEDB_BtoD_Paused_LTH,

            [FieldEnum(FieldType.fbool)]
            BEDB_BtoD_Enabled_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_BtoD_BtoDType_LTHD,

            [FieldEnum(FieldType.fstring)]
            BEDB_BtoD_SCSIAddr_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_BtoD_DevGUID_LTH,

            [FieldEnum(FieldType.fbool)]
            BEDB_BtoD_AllocateMaxSz_LTH
        };

        private const String _tableName = "BEDB_BtoDTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field BEDB_BtoD_BtoDUID_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_BtoDUID_LTH)); } }
        public static Field BEDB_BtoD_DevName_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_DevName_LTH)); } }
        public static Field BEDB_BtoD_DevPath_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_DevPath_LTH)); } }
        public static Field BEDB_BtoD_MaxFileSz_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_MaxFileSz_LTH)); } }
        public static Field BEDB_BtoD_MaxBUSets_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_MaxBUSets_LTH)); } }
        public static Field BEDB_BtoD_DiskReserve_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_DiskReserve_LTH)); } }
        public static Field BEDB_BtoD_MaxConcurrent_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_MaxConcurrent_LTH)); } }
        public static Field BEDB_BtoD_Paused_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_Paused_LTH)); } }
        public static Field BEDB_BtoD_Enabled_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_Enabled_LTH)); } }
        public static Field BEDB_BtoD_BtoDType_LTHD { get { return (new Field(_tableName, Fields.BEDB_BtoD_BtoDType_LTHD)); } }
        public static Field BEDB_BtoD_SCSIAddr_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_SCSIAddr_LTH)); } }
        public static Field BEDB_BtoD_DevGUID_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_DevGUID_LTH)); } }
        public static Field BEDB_BtoD_AllocateMaxSz_LTH { get { return (new Field(_tableName, Fields.BEDB_BtoD_AllocateMaxSz_LTH)); } }
    }
}
