using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Tape changers (libraries) of this media server as Sc_BEDbTapeChanger reads them from BEDB.
    /// chgUID is generated per run and is what BEDB_TapeTbl.ChangerUID refers to.
    /// </summary>
    public class BEDB_ChangerTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            BEDB_Changer_chgUID_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_DevName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_OSDevPriName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_OSDevSecName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_PriInqStr_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_SerialNum_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_Flags_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_State_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_DevID_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_DevType_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_NumSlots_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_DriveElements_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_SCSIAddr_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_DriveCount_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_TotalMounts_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Changer_TotalMountErrors_LTH
        };

        private const String _tableName = "BEDB_ChangerTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field BEDB_Changer_chgUID_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_chgUID_LTH)); } }
        public static Field BEDB_Changer_DevName_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_DevName_LTH)); } }
        public static Field BEDB_Changer_OSDevPriName_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_OSDevPriName_LTH)); } }
        public static Field BEDB_Changer_OSDevSecName_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_OSDevSecName_LTH)); } }
        public static Field BEDB_Changer_PriInqStr_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_PriInqStr_LTH)); } }
        public static Field BEDB_Changer_SerialNum_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_SerialNum_LTH)); } }
        public static Field BEDB_Changer_Flags_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_Flags_LTH)); } }
        public static Field BEDB_Changer_State_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_State_LTH)); } }
        public static Field BEDB_Changer_DevID_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_DevID_LTH)); } }
        public static Field BEDB_Changer_DevType_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_DevType_LTH)); } }
        public static Field BEDB_Changer_NumSlots_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_NumSlots_LTH)); } }
        public static Field BEDB_Changer_DriveElements_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_DriveElements_LTH)); } }
        public static Field BEDB_Changer_SCSIAddr_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_SCSIAddr_LTH)); } }
        public static Field BEDB_Changer_DriveCount_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_DriveCount_LTH)); } }
        public static Field BEDB_Changer_TotalMounts_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_TotalMounts_LTH)); } }
        public static Field BEDB_Changer_TotalMountErrors_LTH { get { return (new Field(_tableName, Fields.BEDB_Changer_TotalMountErrors_LTH)); } }
    }
}
