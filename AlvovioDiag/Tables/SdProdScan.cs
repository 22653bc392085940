using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A scan of a product. EnableProductScans picks the scans the user chose, so that the
    /// script engine runs their script files.
    /// </summary>
    public class SdProdScan : TableRow<SdProdScan, SdProdScanTbl>
    {
        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.ProdRowIdFK)]
        public long ProdRowIdFK { get; set; }

        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.Title)]
        public string Title { get; set; }

        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.Status, SdProdScanTbl.Fields.SQRY_SelScan)]
        public SdProdScanTbl.StatusType Status { get; set; }

        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.Category, SdProdScanTbl.Fields.SQRY_SelCategory)]
        public SdProdScanTbl.CategoryType Category { get; set; }

        public static void EnableProductScans(Db db, string shortName, SdProdScanTbl.CategoryType category)
        {
            int productCount = 0;
            int scanCount = 0;
            EnableProductScans(db, shortName, category, ref productCount, ref scanCount);
        }

        /// <summary>
        /// Sets the product's scans of the category, and their script files, WaitingToStart.
        /// productCount goes up by one when the product has such a scan, scanCount by the number
        /// of its scans.
        /// </summary>
        public static void EnableProductScans(Db db, string shortName, SdProdScanTbl.CategoryType category, ref int productCount, ref int scanCount)
        {
            List<long> scanIds = LookupScanIds(db, shortName, category, null);
            if (scanIds.Count == 0)
                return;
            SetStatus(db, scanIds, SdProdScanTbl.StatusType.WaitingToStart);
            productCount++;
            scanCount += scanIds.Count;
        }

        /// <summary>
        /// The same for each of the products, limited to the scans titled in scanTitles unless
        /// that is null.
        /// </summary>
        public static void EnableProductScans(Db db, SdProdScanTbl.CategoryType category, ICollection<string> productNames, ICollection<string> scanTitles)
        {
            foreach (string shortName in productNames)
            {
                List<long> scanIds = LookupScanIds(db, shortName, category, scanTitles);
                if (scanIds.Count > 0)
                    SetStatus(db, scanIds, SdProdScanTbl.StatusType.WaitingToStart);
            }
        }

        static List<long> LookupScanIds(Db db, string shortName, SdProdScanTbl.CategoryType category, ICollection<string> scanTitles)
        {
            Sql<SdProdScanTbl> sql = new Sql<SdProdScanTbl>(db);
            sql.AddField(SdProdScanTbl.RowId);
            sql.Join(SqlInst.JoinType.Inner, SdProdTbl.RowId, SdProdScanTbl.ProdRowIdFK);
            sql.Where.And(SdProdTbl.ShortName, SqlWhere.Operator.Equal, shortName);
            sql.Where.And(SdProdScanTbl.CategoryI, SqlWhere.Operator.Equal, (int)category);
            if (scanTitles != null)
                sql.Where.And(SdProdScanTbl.Title, SqlWhere.Operator.In, SqlBase.EscapeValues(scanTitles));
            List<long> scanIds = new List<long>();
            foreach (DataRow row in sql.ExecuteRows().Rows)
                scanIds.Add(SdConvert.ChangeType<long>(row[0]));
            return scanIds;
        }

        /// <summary>
        /// The scans and all their script files get the status, as a number and as its language
        /// key like the script engine writes it.
        /// </summary>
        static void SetStatus(Db db, List<long> scanIds, SdProdScanTbl.StatusType status)
        {
            Sql<SdProdScanTbl> sql = new Sql<SdProdScanTbl>(db);
            sql.AddField(SdProdScanTbl.Status_LTHD, Language.Append(status));
            sql.AddField(SdProdScanTbl.StatusI, (int)status);
            sql.Where.And(SdProdScanTbl.RowId, SqlWhere.Operator.In, SqlBase.EscapeValues(scanIds));
            sql.Update();

            Sql<SdProdScriptFileTbl> sqlFiles = new Sql<SdProdScriptFileTbl>(db);
            sqlFiles.AddField(SdProdScriptFileTbl.Status_LTHD, Language.Append(status));
            sqlFiles.AddField(SdProdScriptFileTbl.StatusI, (int)status);
            sqlFiles.Where.And(SdProdScriptFileTbl.ProdScanRowIdFK, SqlWhere.Operator.In, SqlBase.EscapeValues(scanIds));
            sqlFiles.Update();
        }
    }
}
