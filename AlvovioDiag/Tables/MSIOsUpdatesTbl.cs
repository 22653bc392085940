using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Operating system updates (hotfixes) installed on this computer, one row per patch id.
    /// </summary>
    public class MSIOsUpdatesTbl : Table
    {
        public enum Fields
        {
            /// <summary>
            /// Primary, so a patch id reported twice is stored once.
            /// </summary>
            [FieldEnum(FieldType.fstring, FieldIndex.Primary)]
            PatchID_LTH,

            [FieldEnum(FieldType.fstring)]
            PatchName_LTH,

            [FieldEnum(FieldType.fstring)]
            ReleaseType_LTH,

            [FieldEnum(FieldType.fstring)]
            InstalledOn_LTH
        };

        private const String _tableName = "MSIOsUpdatesTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field PatchID_LTH { get { return (new Field(_tableName, Fields.PatchID_LTH)); } }
        public static Field PatchName_LTH { get { return (new Field(_tableName, Fields.PatchName_LTH)); } }
        public static Field ReleaseType_LTH { get { return (new Field(_tableName, Fields.ReleaseType_LTH)); } }
        public static Field InstalledOn_LTH { get { return (new Field(_tableName, Fields.InstalledOn_LTH)); } }
    }
}
