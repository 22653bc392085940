using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Product settings found by the scan, by lookup name. A setting is a State or, for a date, a
    /// Value holding the ticks.
    /// </summary>
    public class SdProdSettingTbl : Table
    {
        private const String _tableName = "SdProdSettingTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// What a setting holds. The values are the ones DbLang's setting lookup reads: State 0,
        /// DateTime 1.
        /// </summary>
        public enum Type
        {
            State = 0,
            DateTime = 1,
            Datetime = DateTime
        }

        /// <summary>
        /// State of a setting; on, off and not known each have several names.
        /// </summary>
        public enum State
        {
            Unknown = 0,
            NotDetermined = Unknown,
            None = Unknown,

            ON,
            True = ON,
            Yes = ON,
            Enabled = ON,

            No,
            Disabled = No,

            Error,

            /// <summary>Turned off by the operating system.</summary>
            OS_DISABLED
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 LookupName = 0,
            [FieldEnum(FieldType.STR, FieldIndex.MULTIPLE)]
                 ShortNameFK,
            [FieldEnum(FieldType.INT)]
                 TypeI,
            [FieldEnum(FieldType.STR)]
                 Type_LTHD,
            [FieldEnum(FieldType.INT)]
                 StateI,
            [FieldEnum(FieldType.STR)]
                 State_LTHD,
            [FieldEnum(FieldType.STR)]
                 Value
        };

        public static Field LookupName { get { return new Field(_tableName, Fields.LookupName); } }
        public static Field ShortNameFK { get { return new Field(_tableName, Fields.ShortNameFK); } }
        public static Field TypeI { get { return new Field(_tableName, Fields.TypeI); } }
        public static Field Type_LTHD { get { return new Field(_tableName, Fields.Type_LTHD); } }
        public static Field StateI { get { return new Field(_tableName, Fields.StateI); } }
        public static Field State_LTHD { get { return new Field(_tableName, Fields.State_LTHD); } }
        public static Field Value { get { return new Field(_tableName, Fields.Value); } }

        public SdProdSettingTbl()
        {
        }
    }
}
