using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Tape drives of this media server as Sc_BEDbTapeChanger reads them from BEDB. Values are kept
    /// as the text BEDB returned; ChangerUID is the chgUID of the changer row the drive sits in.
    /// </summary>
    public class BEDB_TapeTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            BEDB_Tape_TapeUID_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_DevName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_OSDevPriName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_OSDevSecName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_PriInqStr_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_SerialNum_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_Flags_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_State_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_DevID_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_DevType_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_DevElement_LTH,

            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            BEDB_Tape_ChangerUID_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_PrefBlockSize_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_PrefBufferSize_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_PrefBufferCount_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_PrefHighWaterCount_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_BlockLimit_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_Tape_SCSIAddr_LTH
        };

        private const String _tableName = "BEDB_TapeTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field BEDB_Tape_TapeUID_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_TapeUID_LTH)); } }
        public static Field BEDB_Tape_DevName_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_DevName_LTH)); } }
        public static Field BEDB_Tape_OSDevPriName_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_OSDevPriName_LTH)); } }
        public static Field BEDB_Tape_OSDevSecName_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_OSDevSecName_LTH)); } }
        public static Field BEDB_Tape_PriInqStr_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_PriInqStr_LTH)); } }
        public static Field BEDB_Tape_SerialNum_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_SerialNum_LTH)); } }
        public static Field BEDB_Tape_Flags_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_Flags_LTH)); } }
        public static Field BEDB_Tape_State_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_State_LTH)); } }
        public static Field BEDB_Tape_DevID_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_DevID_LTH)); } }
        public static Field BEDB_Tape_DevType_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_DevType_LTH)); } }
        public static Field BEDB_Tape_DevElement_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_DevElement_LTH)); } }
        public static Field BEDB_Tape_ChangerUID_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_ChangerUID_LTH)); } }
        public static Field BEDB_Tape_PrefBlockSize_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_PrefBlockSize_LTH)); } }
        public static Field BEDB_Tape_PrefBufferSize_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_PrefBufferSize_LTH)); } }
        public static Field BEDB_Tape_PrefBufferCount_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_PrefBufferCount_LTH)); } }
        public static Field BEDB_Tape_PrefHighWaterCount_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_PrefHighWaterCount_LTH)); } }
        public static Field BEDB_Tape_BlockLimit_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_BlockLimit_LTH)); } }
        public static Field BEDB_Tape_SCSIAddr_LTH { get { return (new Field(_tableName, Fields.BEDB_Tape_SCSIAddr_LTH)); } }
    }
}
