using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Security advisories a product knows: the range of versions each applies to, its id and
    /// its link. Written by ProductWrite.AfterFindProduct, read by RHC_SecurityAdvisories.
    /// </summary>
    public class SdSecurityAdvisoryTbl : Table
    {
        private const String _tableName = "SdSecurityAdvisoryTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 ShortNameFK,
            [FieldEnum(FieldType.STR)]
                 VersionFrom,
            [FieldEnum(FieldType.STR)]
                 VersionTo,
            [FieldEnum(FieldType.STR)]
                 AdvisoryId,
            [FieldEnum(FieldType.INT)]
                 StatusI,
            [FieldEnum(FieldType.STR)]
                 Url
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field ShortNameFK { get { return new Field(_tableName, Fields.ShortNameFK); } }
        public static Field VersionFrom { get { return new Field(_tableName, Fields.VersionFrom); } }
        public static Field VersionTo { get { return new Field(_tableName, Fields.VersionTo); } }
        public static Field AdvisoryId { get { return new Field(_tableName, Fields.AdvisoryId); } }
        public static Field StatusI { get { return new Field(_tableName, Fields.StatusI); } }
        public static Field Url { get { return new Field(_tableName, Fields.Url); } }

        public SdSecurityAdvisoryTbl()
        {
        }
    }
}
