using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Versions a product knows, each with its name and support status.
    /// </summary>
    public class SdProdVersionTbl : Table
    {
        private const String _tableName = "SdProdVersionTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Support status of a version. The first five values line up with the VersionStatus
        /// that CplrParserError casts them to (Current, Supported, EndOfLife, NotSupported,
        /// Unknown); the products' own names share those values.
        /// </summary>
        public enum VersionStatus
        {
            Current = 0,
            Recommended = Current,
            Latest = Current,
            Green = Current,
            Prod = Current,

            Supported = 1,
            Yellow60 = Supported,

            /// <summary>End of life.</summary>
            Obsolete = 2,
            Deprecated = Obsolete,

            /// <summary>No longer supported.</summary>
            Obsolete2 = 3,
            Red = Obsolete2,

            Unknown = 4
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 ShortNameFK = 0,
            [FieldEnum(FieldType.STR)]
                 Version,
            [FieldEnum(FieldType.STR)]
                 Name,
            [FieldEnum(FieldType.INT)]
                 StatusI,
            [FieldEnum(FieldType.STR)]
                 Status_LT
        };

        public static Field ShortNameFK { get { return new Field(_tableName, Fields.ShortNameFK); } }
        public static Field Version { get { return new Field(_tableName, Fields.Version); } }
        public static Field Name { get { return new Field(_tableName, Fields.Name); } }
        public static Field StatusI { get { return new Field(_tableName, Fields.StatusI); } }
        public static Field Status_LT { get { return new Field(_tableName, Fields.Status_LT); } }

        public SdProdVersionTbl()
        {
        }
    }
}
