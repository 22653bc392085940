using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The rows of BEDB's DataPartition table, copied by Sc_BEDbDataPartition.
    /// </summary>
    public class BEDB_DataPartitionTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32, FieldIndex.Index)]
            BEDB_DataPartition_PartitionID_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_DataPartition_PartitionName_LTH,

            [FieldEnum(FieldType.fstring)]
            BEDB_DataPartition_PartitionGUID_LTH
        };

        private const String _tableName = "BEDB_DataPartitionTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field BEDB_DataPartition_PartitionID_LTH { get { return (new Field(_tableName, Fields.BEDB_DataPartition_PartitionID_LTH)); } }
        public static Field BEDB_DataPartition_PartitionName_LTH { get { return (new Field(_tableName, Fields.BEDB_DataPartition_PartitionName_LTH)); } }
        public static Field BEDB_DataPartition_PartitionGUID_LTH { get { return (new Field(_tableName, Fields.BEDB_DataPartition_PartitionGUID_LTH)); } }
    }
}
