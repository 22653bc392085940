using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A test of a report, tied to the report by the report's Source name.
    /// </summary>
    public class SdRow : TableRow<SdRow, SdRowTbl>
    {
        [FieldProperty(typeof(SdRowTbl), SdRowTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdRowTbl), SdRowTbl.Fields.Source)]
        public ObjectName Source { get; set; }

        [FieldProperty(typeof(SdRowTbl), SdRowTbl.Fields.StatusI, SdRowTbl.Fields.Status_LT)]
        public SdRptTbl.StatusType Status { get; set; }

        [FieldProperty(typeof(SdRowTbl), SdRowTbl.Fields.VarClassRowIdFK)]
        public long VarClassRowId { get; set; }

        public SdRow()
        {
        }

        public SdRow(ObjectName source, SdRptTbl.StatusType status, long varClassRowId)
        {
            Source = source;
            Status = status;
            VarClassRowId = varClassRowId;
        }

        /// <summary>
        /// The tests of the report written under source, worst status first, in the order they
        /// were written within one status.
        /// </summary>
        public static ICollection<SdRow> LookupList(Db db, ObjectName source)
        {
            SqlWhere where = new SqlWhere();
            where.And(SdRowTbl.Source, SqlWhere.Operator.Equal, source.Name);
            return LookupList(db, where,
                new KeyValuePair<Field, SqlInst.OrderBy>(SdRowTbl.StatusI, SqlInst.OrderBy.Desc),
                new KeyValuePair<Field, SqlInst.OrderBy>(SdRowTbl.RowId, SqlInst.OrderBy.Asc));
        }
    }
}
