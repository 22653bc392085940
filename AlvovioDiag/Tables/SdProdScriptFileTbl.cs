using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Script files of the product scans: the assembly file and the name of the embedded
    /// script, the level that decides when it runs, and its run status (SdProdScanTbl.StatusType).
    /// </summary>
    public class SdProdScriptFileTbl : Table
    {
        private const String _tableName = "SdProdScriptFileTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.LONG, FieldIndex.MULTIPLE)]
                 ProdRowIdFK,
            [FieldEnum(FieldType.LONG, FieldIndex.MULTIPLE)]
                 ProdScanRowIdFK,
            [FieldEnum(FieldType.STR)]
                 ForProduct,
            [FieldEnum(FieldType.STR)]
                 ResourceFile,
            [FieldEnum(FieldType.STR)]
                 ResourceName,
            [FieldEnum(FieldType.INT)]
                 Level,
            [FieldEnum(FieldType.STR)]
                 Description,
            [FieldEnum(FieldType.STR)]
                 ProgressWeight,
            [FieldEnum(FieldType.INT)]
                 StatusI,
            [FieldEnum(FieldType.STR)]
                 Status_LTHD
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field ProdRowIdFK { get { return new Field(_tableName, Fields.ProdRowIdFK); } }
        public static Field ProdScanRowIdFK { get { return new Field(_tableName, Fields.ProdScanRowIdFK); } }
        public static Field ForProduct { get { return new Field(_tableName, Fields.ForProduct); } }
        public static Field ResourceFile { get { return new Field(_tableName, Fields.ResourceFile); } }
        public static Field ResourceName { get { return new Field(_tableName, Fields.ResourceName); } }
        public static Field Level { get { return new Field(_tableName, Fields.Level); } }
        public static Field Description { get { return new Field(_tableName, Fields.Description); } }
        public static Field ProgressWeight { get { return new Field(_tableName, Fields.ProgressWeight); } }
        public static Field StatusI { get { return new Field(_tableName, Fields.StatusI); } }
        public static Field Status_LTHD { get { return new Field(_tableName, Fields.Status_LTHD); } }

        public SdProdScriptFileTbl()
        {
        }
    }
}
