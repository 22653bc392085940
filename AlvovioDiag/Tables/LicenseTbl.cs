using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    public class LicenseTbl : Table
    {
        private const String _tableName = "LicenseTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR)]
                 Product = 0,
            [FieldEnum(FieldType.STR)]
                 Source,
            [FieldEnum(FieldType.STR)]
                 Name,
            [FieldEnum(FieldType.STR)]
                 Version,
            [FieldEnum(FieldType.DATE)]
                 StartDate,
            [FieldEnum(FieldType.DATE)]
                 EndDate,
            [FieldEnum(FieldType.INT)]
                 Count,
            [FieldEnum(FieldType.INT)]
                 WarnPeriod,
            [FieldEnum(FieldType.INT)]
                 GracePeriod,
            [FieldEnum(FieldType.DATE)]
                 Expiry,
            [FieldEnum(FieldType.STR)]
                 Status
        };

        public static Field Product { get { return new Field(_tableName, Fields.Product); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }
        public static Field Name { get { return new Field(_tableName, Fields.Name); } }
        public static Field Version { get { return new Field(_tableName, Fields.Version); } }
        public static Field StartDate { get { return new Field(_tableName, Fields.StartDate); } }
        public static Field EndDate { get { return new Field(_tableName, Fields.EndDate); } }
        public static Field Count { get { return new Field(_tableName, Fields.Count); } }
        public static Field WarnPeriod { get { return new Field(_tableName, Fields.WarnPeriod); } }
        public static Field GracePeriod { get { return new Field(_tableName, Fields.GracePeriod); } }
        public static Field Expiry { get { return new Field(_tableName, Fields.Expiry); } }
        public static Field Status { get { return new Field(_tableName, Fields.Status); } }

        public LicenseTbl()
        {
        }
    }
}
