using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per product installed by Windows Installer. Guid_LTH holds the packed (32 hex digit)
    /// form of the product code.
    /// </summary>
    public class MsiProductTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Guid_LTH,

            [FieldEnum(FieldType.fstring)]
            ProductName_LTH,

            [FieldEnum(FieldType.fstring)]
            DisplayVersion_LTH,

            [FieldEnum(FieldType.fstring)]
            InstallDate_LTH,

            [FieldEnum(FieldType.fstring)]
            InstallLocation_LTH,

            [FieldEnum(FieldType.fstring)]
            InstallSource_LTH,

            [FieldEnum(FieldType.fstring)]
            LocalPackage_LTH,

            [FieldEnum(FieldType.fstring)]
            ModifyPath_LTH,

            [FieldEnum(FieldType.fstring)]
            Publisher_LTH,

            [FieldEnum(FieldType.fstring)]
            UninstallString_LTH
        };

        private const String _tableName = "MsiProductTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Guid_LTH { get { return (new Field(_tableName, Fields.Guid_LTH)); } }
        public static Field ProductName_LTH { get { return (new Field(_tableName, Fields.ProductName_LTH)); } }
        public static Field DisplayVersion_LTH { get { return (new Field(_tableName, Fields.DisplayVersion_LTH)); } }
        public static Field InstallDate_LTH { get { return (new Field(_tableName, Fields.InstallDate_LTH)); } }
        public static Field InstallLocation_LTH { get { return (new Field(_tableName, Fields.InstallLocation_LTH)); } }
        public static Field InstallSource_LTH { get { return (new Field(_tableName, Fields.InstallSource_LTH)); } }
        public static Field LocalPackage_LTH { get { return (new Field(_tableName, Fields.LocalPackage_LTH)); } }
        public static Field ModifyPath_LTH { get { return (new Field(_tableName, Fields.ModifyPath_LTH)); } }
        public static Field Publisher_LTH { get { return (new Field(_tableName, Fields.Publisher_LTH)); } }
        public static Field UninstallString_LTH { get { return (new Field(_tableName, Fields.UninstallString_LTH)); } }
    }
}
