using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A script file of a product scan, as read from the product XML. The script engine runs it
    /// once its scan is enabled (any status but ReadyToRun).
    /// </summary>
    public class SdProdScriptFile : TableRow<SdProdScriptFile, SdProdScriptFileTbl>
    {
        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.ProdRowIdFK)]
        public long ProdRowIdFK { get; set; }

        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.ProdScanRowIdFK)]
        public long ProdScanRowId { get; set; }

        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.ForProduct)]
        public string ForProduct { get; set; }

        /// <summary>
        /// Assembly file holding the script, relative to the execution folder.
        /// </summary>
        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.ResourceFile)]
        public string ResourceFile { get; set; }

        /// <summary>
        /// Manifest resource name of the script XAML in that assembly.
        /// </summary>
        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.ResourceName)]
        public string ResourceName { get; set; }

        /// <summary>
        /// Above 0 runs in the reboot pass, below 0 in the other pass, 0 never.
        /// </summary>
        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.Level)]
        public int Level { get; set; }

        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.Description)]
        public string Description { get; set; }

        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.ProgressWeight)]
        public double ProgressWeight { get; set; }

        [FieldProperty(typeof(SdProdScriptFileTbl), SdProdScriptFileTbl.Fields.StatusI, SdProdScriptFileTbl.Fields.Status_LTHD)]
        public SdProdScanTbl.StatusType Status { get; set; }

        public SdProdScriptFile()
        {
        }

        /// <summary>
        /// The files matching where, ordered by Level in the given order.
        /// </summary>
        public static ICollection<SdProdScriptFile> LookupList(Db db, SqlWhere where, SqlInst.OrderBy levelOrder)
        {
            return LookupList(db, where, new KeyValuePair<Field, SqlInst.OrderBy>(SdProdScriptFileTbl.Level, levelOrder));
        }

        /// <summary>
        /// Short name of the product the file's scan belongs to.
        /// </summary>
        public string GetProductShortName(Db db)
        {
            Sql<SdProdTbl> sql = new Sql<SdProdTbl>(db);
            sql.AddField(SdProdTbl.ShortName);
            sql.Where.And(SdProdTbl.RowId, SqlWhere.Operator.Equal, ProdRowIdFK);
            return sql.ExecuteScalar<string>();
        }

        /// <summary>
        /// Sets the file's status in the database.
        /// </summary>
        public void UpdateStatus(Db db, SdProdScanTbl.StatusType status)
        {
            Status = status;
            Sql<SdProdScriptFileTbl> sql = new Sql<SdProdScriptFileTbl>(db);
            sql.AddField(SdProdScriptFileTbl.Status_LTHD, Language.Append(status));
            sql.AddField(SdProdScriptFileTbl.StatusI, (int)status);
            sql.Where.And(SdProdScriptFileTbl.RowId, SqlWhere.Operator.Equal, RowId);
            sql.Update();
        }
    }
}
