using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row for each product the scan looked for: its short name, the language key of its
    /// name, whether it was found and the version found. VarClassUID is the SdVarClass row of
    /// product details, when a product stores any.
    /// </summary>
    public class SdProdTbl : Table
    {
        private const String _tableName = "SdProdTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Whether a product was found. Products set the names of their own checks (Present, Found,
        /// NotFound, ...); they share the value of Installed or NotInstalled, which the rest of the
        /// program tests.
        /// </summary>
        public enum ProductStatus
        {
            NotInstalled = 0,
            NotFound = NotInstalled,
            NotPresent = NotInstalled,

            Installed,
            Present = Installed,
            Found = Installed,
            Recommended = Installed,
            ACTIVE = Installed,

            /// <summary>An installed version that a security advisory applies to.</summary>
            Vulnerable
        }

        public enum ProductType
        {
            OperatingSystem,
            Major,
            Prod,
            Standard,
            Server,
            Backup,
            Security
        }

        /// <summary>
        /// Short names of products looked up by name type.
        /// </summary>
        public enum NameType
        {
            EPClient,
            EPConsole
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 ShortName,
            [FieldEnum(FieldType.STR)]
                 IsoName,
            [FieldEnum(FieldType.INT)]
                 Status,
            [FieldEnum(FieldType.STR)]
                 Version,
            [FieldEnum(FieldType.LONG)]
                 VarClassUID
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field ShortName { get { return new Field(_tableName, Fields.ShortName); } }
        public static Field IsoName { get { return new Field(_tableName, Fields.IsoName); } }
        /// <summary>The Status column, which holds the ProductStatus number.</summary>
        public static Field StatusI { get { return new Field(_tableName, Fields.Status); } }
        public static Field Version { get { return new Field(_tableName, Fields.Version); } }
        public static Field VarClassUID { get { return new Field(_tableName, Fields.VarClassUID); } }

        public SdProdTbl()
        {
        }
    }
}
