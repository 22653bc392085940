using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// File system minifilters and their instances. FilterTypeI tells a filter row from an instance
    /// row; the volume columns are only filled for instances.
    /// </summary>
    public class MiniFilterTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32)]
            FilterTypeI,

            [FieldEnum(FieldType.fstring)]
            FilterType_LTHD,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fint32)]
            NumInstances_LTH,

            [FieldEnum(FieldType.fint32)]
            Altitude_LTH,

            [FieldEnum(FieldType.fint32)]
            Frame_LTH,

            [FieldEnum(FieldType.fstring)]
            VolumeName_LTH,

            [FieldEnum(FieldType.fstring)]
            DriveLetter_LTH,

            [FieldEnum(FieldType.fstring)]
            InstanceName_LTH,

            [FieldEnum(FieldType.fstring)]
            VlStatus_LTH
        };

        public enum FilterType
        {
            Filter		= 0,
            Instance	= 1
        };

        private const String _tableName = "MiniFilterTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field FilterTypeI { get { return (new Field(_tableName, Fields.FilterTypeI)); } }
        public static Field FilterType_LTHD { get { return (new Field(_tableName, Fields.FilterType_LTHD)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field NumInstances_LTH { get { return (new Field(_tableName, Fields.NumInstances_LTH)); } }
        public static Field Altitude_LTH { get { return (new Field(_tableName, Fields.Altitude_LTH)); } }
        public static Field Frame_LTH { get { return (new Field(_tableName, Fields.Frame_LTH)); } }
        public static Field VolumeName_LTH { get { return (new Field(_tableName, Fields.VolumeName_LTH)); } }
        public static Field DriveLetter_LTH { get { return (new Field(_tableName, Fields.DriveLetter_LTH)); } }
        public static Field InstanceName_LTH { get { return (new Field(_tableName, Fields.InstanceName_LTH)); } }
        public static Field VlStatus_LTH { get { return (new Field(_tableName, Fields.VlStatus_LTH)); } }
    }
}
