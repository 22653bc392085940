/*
 * Represents one scan row of SdProdScanTbl, with properties mapped to table fields by
 * FieldProperty attributes and a list of script files kept outside that mapping. Write stores the
 * row under the given product key, then hands each script file that product key and this row's
 * RowId.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag
{
    public class ProductScan : TableRow<ProductScan, SdProdScanTbl>
    {
        //---------------------------------------------------------
        // Public Properties
        //---------------------------------------------------------
        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.RowId)]
        public long RowId { get; set; }

        /// <summary>
        /// Write sets this from its prodRowIdFK argument just before storing the row, so any value
        /// assigned earlier is overwritten.
        /// </summary>
        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.ProdRowIdFK)]
        public long ProdRowIdFK { get; set; }

        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.Title)]
        public string Title { get; set; }

        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.Status, SdProdScanTbl.Fields.SQRY_SelScan)]
        public SdProdScanTbl.StatusType Status { get; set; }

        [FieldProperty(typeof(SdProdScanTbl), SdProdScanTbl.Fields.Category, SdProdScanTbl.Fields.SQRY_SelCategory)]
        public SdProdScanTbl.CategoryType Category { get; set; }

        /// <summary>
        /// This list has no FieldProperty attribute; Write stores its entries through each
        /// ScriptFile's own Write call.
        /// </summary>
        public List<ScriptFile> ScriptFileList { get; set; }

        //---------------------------------------------------------
        // Constructor 
        //---------------------------------------------------------
        public ProductScan()
        {
            // The list is created here so callers such as ProductFromXml.ScriptFile can add to it
            // without a null check.
            ScriptFileList = new List<ScriptFile>();
        }

        //---------------------------------------------------------
        // Write - write to database
        //---------------------------------------------------------
        public void Write(Db db, long prodRowIdFK, string forProduct)
        {
            ProdRowIdFK = prodRowIdFK;
            base.Write(db);

            // This loop runs after base.Write, so each file receives the RowId this row holds once
            // it has been written.
            foreach (ScriptFile file in ScriptFileList)
                file.Write(db, prodRowIdFK, RowId, forProduct);
        }

        //-------------------------------------------------------------
        // SetToRun - set scans used in the product state
        //-------------------------------------------------------------
        public static void SetToRun(Db db, long productRowId, SdProdScanTbl.CategoryType category)
        {
        }

        //---------------------------------------------------------
        // UpdateStatus - update the running status of a scan
        //---------------------------------------------------------
        public static void UpdateStatus(Db db, long scanId, SdProdScanTbl.StatusType scanStatus)
        {
        }
    }
}
