/*
 * Holds the quick scan choices shown by the widget and turns the user's picks into enabled product
 * scans in the database. CreateQuickScanList must run first: it builds four choices and links the
 * first three to the support choice, and later lookups assume every category is present. Enable
 * and select flags are set per category or refreshed from the application's product state.
 * AreAnyScansEnabledAndChecked decides whether scanning is possible. SetScanItems1 walks the
 * product list inside one transaction, enabling categories per product by install status, then
 * reports the totals.
 */
using System.Collections.ObjectModel;

// Tables
using Alvovio.Diag.Tables;

// Framework.
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    internal class WidgetQuickScanModel : UiPropertyChange
    {
        public ObservableCollection<UiProductScan> ProductQuickScanList { get; set; }

        public WidgetQuickScanModel()
        {
            ProductQuickScanList = new ObservableCollection<UiProductScan>();
        }

        public void CreateQuickScanList()
        {
            // The support choice is built first so each other choice can be linked to it before it
            // joins the list.
            UiProductScan forSupportClick = new UiProductScan(false, "Full data collection for support", SdProdScanTbl.CategoryType.ForSupport);
            
            ProductQuickScanList.Add(new UiProductScan(false, "Health check (installed products)", SdProdScanTbl.CategoryType.ProductHealth));
            ProductQuickScanList.Add(new UiProductScan(false, "Best practices (installed products)", SdProdScanTbl.CategoryType.PreProductBestPractice));
            ProductQuickScanList.Add(new UiProductScan(false, "Pre-install check", SdProdScanTbl.CategoryType.PreProductInstall));

            // Set ForSupport last.
            foreach(UiProductScan uiProdScan in ProductQuickScanList)
            {
                // This loop covers only the three choices added so far, so the support choice is
                // never linked to itself.
                uiProdScan.SetToForSupportClick(forSupportClick);
            }

            // Appended last, so it is the final row in the list.
            ProductQuickScanList.Add(forSupportClick);

            // Save quick scans.
            foreach (UiProductScan uiProdScan in ProductQuickScanList)
            {
                // SendUpdate runs at most once, and only if some choice already reports
                // IsSelected.
                if (uiProdScan.IsSelected) 
                {
                    SymHelpUi3.Current.ProductsViewUi.SendUpdate();
                    break;
                }
            }
        }

        /// <summary>
        /// Linear search by category; it returns the first match, or null when no choice has that
        /// category.
        /// </summary>
        public UiProductScan GetProductQuickScan(SdProdScanTbl.CategoryType category)
        {
            foreach (UiProductScan uiProdScan in ProductQuickScanList)
            {
                if (uiProdScan.Category == category)
                {
                    return uiProdScan;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first choice with the category changes; an unknown category changes nothing.
        /// </summary>
        public void SetScanIsEnabled(SdProdScanTbl.CategoryType category, bool isEnabled)
        {
            foreach (UiProductScan uiProdScan in ProductQuickScanList)
            {
                if (uiProdScan.Category == category)
                {
                    uiProdScan.IsEnabled = isEnabled;
                    break;
                }
            }
        }

        /// <summary>
        /// Same first-match rule as SetScanIsEnabled, applied to the selection flag.
        /// </summary>
        public void SetScanIsSelected(SdProdScanTbl.CategoryType category, bool isSelected)
        {
            foreach (UiProductScan uiProdScan in ProductQuickScanList)
            {
                if (uiProdScan.Category == category)
                {
                    uiProdScan.IsSelected = isSelected;
                    break;
                }
            }
        }

        /// <summary>
        /// Each choice's enabled flag is recomputed from AppUi for its category, overwriting any
        /// earlier SetScanIsEnabled value.
        /// </summary>
        public void SetScanIsEnabledFromProducts()
        {
            foreach (UiProductScan uiProdScan in ProductQuickScanList)
            {
                uiProdScan.IsEnabled = AppUi.Current.IsScanEnabled(uiProdScan.Category);
            }
        }

        /// <summary>
        /// True as soon as one choice is both enabled and selected; false for an empty list.
        /// </summary>
        public bool AreAnyScansEnabledAndChecked()
        {
            foreach (UiProductScan uiProdScan in ProductQuickScanList)
            {
                if (uiProdScan.IsEnabledAndSelected)
                {
                    return true;
                }
            }

            return false;
        }
     
        /// <summary>
        /// productCount and scanCount go by ref into every EnableProductScans call, which
        /// accumulates them. The Ping at the end sends whatever totals were reached, even after a
        /// DbException.
        /// </summary>
        public void SetScanItems1(ObservableCollection<Product> productList)
        {
            int productCount = 0;
            int scanCount = 0;

            using (Db db = App.Current.Sdb.OpenDb())
            {
                try
                {
                    //------------------------------------------------
                    // Add product scans currently displayed in UI.
                    //
                    Sql.TransactionBegin(db);

                    // Only checked products get scans, and status picks the categories: installed
                    // products get health and best practice, not-installed ones get pre-install.
                    // GetProductQuickScan results are used without a null check, so
                    // CreateQuickScanList must have added every category.
                    foreach (Product product in productList)
                    {
                        //--------------------
                        // Installed product.
                        if (product.Status == SdProdTbl.ProductStatus.Installed && product.IsChecked)
                        {
                            // Product health.
                            if (GetProductQuickScan(SdProdScanTbl.CategoryType.ProductHealth).IsEnabledAndSelected)
                            {
                                SdProdScan.EnableProductScans(db, product.ShortName, SdProdScanTbl.CategoryType.ProductHealth, ref productCount, ref scanCount);
                            }

                            // PreProduct Best practices.
                            if (GetProductQuickScan(SdProdScanTbl.CategoryType.PreProductBestPractice).IsEnabledAndSelected)
                            {
                                SdProdScan.EnableProductScans(db, product.ShortName, SdProdScanTbl.CategoryType.PreProductBestPractice, ref productCount, ref scanCount);
                            }
                        }
                        
                        //------------------------
                        // Not installed product.
                        else if (product.Status == SdProdTbl.ProductStatus.NotInstalled && product.IsChecked)
                        {
                            // PreProduct Install scans.
                            if (GetProductQuickScan(SdProdScanTbl.CategoryType.PreProductInstall).IsEnabledAndSelected)
                            {
                                SdProdScan.EnableProductScans(db, product.ShortName, SdProdScanTbl.CategoryType.PreProductInstall, ref productCount, ref scanCount);
                            }
                        }

                        //-------
                        // Both.    
                        if (GetProductQuickScan(SdProdScanTbl.CategoryType.ForSupport).IsEnabledAndSelected && product.IsChecked)
                        {
                            // The support choice enables all four categories for any checked
                            // product, whatever its status. For an installed product with health
                            // also selected, ProductHealth is enabled twice, once above and once
                            // here.
                            SdProdScan.EnableProductScans(db, product.ShortName, SdProdScanTbl.CategoryType.ProductHealth, ref productCount, ref scanCount);
                            SdProdScan.EnableProductScans(db, product.ShortName, SdProdScanTbl.CategoryType.PreProductInstall, ref productCount, ref scanCount);
                            SdProdScan.EnableProductScans(db, product.ShortName, SdProdScanTbl.CategoryType.PreProductBestPractice, ref productCount, ref scanCount);
                            SdProdScan.EnableProductScans(db, product.ShortName, SdProdScanTbl.CategoryType.ForSupport, ref productCount, ref scanCount);
                        }
                    }

                    Sql.TransactionEnd(db);
                }
                catch (DbException)
                {
                }
            }

            (new ScanUserClickStart()).Ping("Quick_Scan_Button", productCount, scanCount);
        }
    }
}
