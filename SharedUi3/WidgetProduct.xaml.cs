/*
 * Product widget code-behind plus ProductScanStatus, a per-product entry that loads the distinct
 * scan categories stored for one product with a given status value and translates the product name
 * and scan names. SetScans and SetTranslation return the same object so they can be chained.
 * Translation covers only scans already loaded, so SetScans must come first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for WidgetProduct.xaml
    /// </summary>
    public partial class WidgetProduct : UserControl
    {
        public WidgetProduct()
        {
            InitializeComponent();
            DataContext = new WidgetProductViewModel(this);
        }
    }

    public class ProductScanStatus
    {
        public LtString DisplayName { get; set; }
        /// <summary>
        /// Read through to the product on every access rather than copied.
        /// </summary>
        public string StatusStr { get { return _Product.StatusStr; } }
        public string Scans 
        {
            get 
            {
                // An empty list gives the fixed text; otherwise the scan texts are passed to
                // SdConvert.FromList with ", " as separator.
                if (_ScanList.Count == 0)
                {
                    return "No scans";
                }
                List<string> list = new List<string>();
                foreach(LtString scan in _ScanList)
                {
                    list.Add(scan.Text);
                }
                return SdConvert.FromList(list, ", ");
            }
        }
        List<LtString> _ScanList = new List<LtString>();

        Product _Product;

        public ProductScanStatus(Product product)
        {
            _Product = product;
            DisplayName = new LtString(_Product.DisplayName);
        }

        internal ProductScanStatus SetScans(Db db)
        {
            // Selects distinct category values for this product's row id where StatusI equals 3;
            // each call appends its results, so calling twice repeats entries.
            Sql<SdProdScanTbl> scanTbl = new Sql<SdProdScanTbl>(db);

            scanTbl.AddFieldKeyword(SdProdScanTbl.Category_LTHD, SqlInst.Keyword.DistinctRows);
            scanTbl.Where.And(SdProdScanTbl.ProdRowIdFK, SqlWhere.Operator.Equal, _Product.RowId);
            scanTbl.Where.And(SdProdScanTbl.StatusI, SqlWhere.Operator.Equal, 3);

            System.Data.DataTable dt = scanTbl.ExecuteRows();
            foreach (System.Data.DataRow row in dt.Rows)
            {
                // Only the first selected column is read.
                _ScanList.Add(new LtString(row.ItemArray[0].ToString()));
            }
            return this;
        }

        internal ProductScanStatus SetTranslation(string isoLang, DbLang dbLang)
        {
            DisplayName.SetTranslation(isoLang, dbLang);
            foreach (LtString scan in _ScanList)
            {
                scan.SetTranslation(isoLang, dbLang);
            }
            return this;
        }
    }
}
