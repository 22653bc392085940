using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per patch applied to an installed Windows Installer product. Both codes are stored in
    /// their packed form.
    /// </summary>
    public class MsiPatchTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            ProductGuid_LTH,

            [FieldEnum(FieldType.fstring)]
            PatchGuid_LTH,

            [FieldEnum(FieldType.fstring)]
            PatchName_LTH,

            /// <summary>
            /// The install date as yyyyMMdd.
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            Installed_LTH
        };

        private const String _tableName = "MsiPatchTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field ProductGuid_LTH { get { return (new Field(_tableName, Fields.ProductGuid_LTH)); } }
        public static Field PatchGuid_LTH { get { return (new Field(_tableName, Fields.PatchGuid_LTH)); } }
        public static Field PatchName_LTH { get { return (new Field(_tableName, Fields.PatchName_LTH)); } }
        public static Field Installed_LTH { get { return (new Field(_tableName, Fields.Installed_LTH)); } }
    }
}
