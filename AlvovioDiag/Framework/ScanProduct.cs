/*
 * Announces which product a scan covers through a silent Scan_Product ping. The constructor adds
 * the scan id, product name and category name as parameters and then sends; SendPing just creates
 * an instance.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    internal class ScanProduct : Ping
    {        
        public static void SendPing(string scanId, string productName, SdProdScanTbl.CategoryType categoryType)
        {
            new ScanProduct(scanId, productName, categoryType);
        }

        internal ScanProduct(string scanId, string productName, SdProdScanTbl.CategoryType categoryType)
            : base()
        {
            Module = "Scan_Product";

            ParameterList.Add(new Parameter("Scan_Id", scanId));
            ParameterList.Add(new Parameter("Product_Name", productName));
            ParameterList.Add(new Parameter("Category", categoryType.ToString()));

            SendSilentPing();
        }

    }
}
