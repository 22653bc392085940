using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per feature of an installed Windows Installer product, keyed by the packed product
    /// code.
    /// </summary>
    public class MsiFeatureTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            ProductGuid_LTH,

            [FieldEnum(FieldType.fstring)]
            FeatureName_LTH,

            [FieldEnum(FieldType.fstring)]
            ParentFeatureName_LTH,

            /// <summary>
            /// Holds a MsiFeatureInstallState value; InstallState_LTHD is its text.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            InstallStateI,

            [FieldEnum(FieldType.fstring)]
            InstallState_LTHD
        };

        private const String _tableName = "MsiFeatureTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProductGuid_LTH { get { return (new Field(_tableName, Fields.ProductGuid_LTH)); } }
        public static Field FeatureName_LTH { get { return (new Field(_tableName, Fields.FeatureName_LTH)); } }
        public static Field ParentFeatureName_LTH { get { return (new Field(_tableName, Fields.ParentFeatureName_LTH)); } }
        public static Field InstallStateI { get { return (new Field(_tableName, Fields.InstallStateI)); } }
        public static Field InstallState_LTHD { get { return (new Field(_tableName, Fields.InstallState_LTHD)); } }
    }
}
