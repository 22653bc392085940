using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Third-party firewall products registered with Windows Firewall.
    /// </summary>
    public class WinFw2Products : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            DisplayName_LTH,

            [FieldEnum(FieldType.fstring)]
            PathToSignedProductExe_LTH,

            [FieldEnum(FieldType.fstring)]
            RuleCategories_LTH
        };

        private const String _tableName = "WinFw2Products";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field DisplayName_LTH { get { return (new Field(_tableName, Fields.DisplayName_LTH)); } }
        public static Field PathToSignedProductExe_LTH { get { return (new Field(_tableName, Fields.PathToSignedProductExe_LTH)); } }
        public static Field RuleCategories_LTH { get { return (new Field(_tableName, Fields.RuleCategories_LTH)); } }
    }
}
