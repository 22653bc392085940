/*
 * Fills one report tab. For each product ticked in the product panel it builds a ProductModel for
 * the parent's report and tab type, keeps those that have reports, counts their reports and picks
 * which of three views to show. Display runs at construction, on product selection changes while
 * subscribed through IsVisible, and when the parent tab changes. The copy methods collect report
 * text in one StringBuilder and put it on the clipboard as text, and the expander handlers raise
 * change notices after a report refreshes its body or details.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class TabReportContentViewModel : ViewModel
    {
        /***********************************************************************
        * Constructors
        ***********************************************************************/
        private TabReportContent m_TabReportContent;
        public TabReportContentViewModel(TabReportContent tabReportContent, TabReportModel tabReportModel)
        {
            m_TabReportContent = tabReportContent;
            tabReportModel.ParentVM.TabChanged += TabChangedEvent;
            IsVisible(true);
            // Parent must be set before Display runs, because Display reads its report and tab
            // type.
            Parent = tabReportModel;
            ProductList = new ObservableCollection<ProductModel>();
            DisplayItem = DisplayTheItem.TabContent;
            // AppUi3.ProductsViewUi must already exist, since Display reads the selected products
            // from it.
            Display();
        }

        /***********************************************************************
        * Properties
        ***********************************************************************/
        #region Public Properties

        /// <summary>
        /// Report Management View Model Parent
        /// </summary>
        public TabReportModel Parent { get; set; }

        /// <summary>
        /// List of selected products that have reports.
        /// </summary>
        public ObservableCollection<ProductModel> ProductList { get; set; }
            
        private int m_ReportCount;
        public string TabCountStr
        {
            get
            {
                // Example: 4 reports shown out of a Parent.TotalCount of 10 gives "Displaying 4 of
                // 10 items."; m_ReportCount changes only in Display.
                return string.Format("Displaying {0} of {1} items.", m_ReportCount.ToString(), Parent.TotalCount.ToString());
            }
        }
        
        private DisplayTheItem m_DisplayItem;
        public DisplayTheItem DisplayItem
        {
            get 
            { 
                return m_DisplayItem; 
            }
            set 
            { 
                m_DisplayItem = value;
                OnPropertyChanged("DisplayItem");
            }
        }
        #endregion

        #region Product Management
        internal void IsVisible(bool isVisible)
        {
            // Passing false stops this tab from rebuilding on selection changes, and true attaches
            // the handler again.
            if (isVisible)
            {
                (AppUi.Current as AppUi3).ProductSelectionChanged += ProductsViewUi_ProductSelectionChanged;
            }
            else
            {
                (AppUi.Current as AppUi3).ProductSelectionChanged -= ProductsViewUi_ProductSelectionChanged;
            }
        }

        void ProductsViewUi_ProductSelectionChanged()
        {
            Display();
        }

        void TabChangedEvent(TabReportModel tabReportModel)
        {
            Parent = tabReportModel;
            Display();
        }

        private void Display()
        {
            // The same collection is cleared and refilled, so bindings to it see the new products
            // without a notice for ProductList.
            ProductList.Clear();           

            List<string> shortProductNameList = (AppUi.Current as AppUi3).ProductsViewUi.SelectedProductList(ProductsViewModel.ProductListFieldName.ShortName);
            m_ReportCount = 0;
            ProductModel productModel;
            foreach (string shortProductName in shortProductNameList)
            {
                // One ProductModel is built per ticked short name, and those without reports are
                // dropped; example: two ticked products with 3 and 0 reports give one entry and a
                // report count of 3.
                productModel = new ProductModel(shortProductName, Parent.ReportType, Parent.TabType);
                if (0 < productModel.ReportList.Count)
                {
                    m_ReportCount += productModel.ReportList.Count; 
                    ProductList.Add(productModel);
                }
            }
            // No ticked products shows NoProducts; ticked products with no reports show NoReports;
            // otherwise the list is translated and the content is shown.
            if (shortProductNameList.Count == 0)
            {
                DisplayItem = DisplayTheItem.NoProducts;
            }
            else if (m_ReportCount == 0)
            {
                DisplayItem = DisplayTheItem.NoReports;
            }
            else
            {
                DisplayItem = DisplayTheItem.TabContent;
                SetTranslation();

                OnPropertyChanged("ReportList");
                OnPropertyChanged("Title");
            }
            // The count text is refreshed in every branch, so it also shows 0 after NoProducts or
            // NoReports.
            OnPropertyChanged("TabCountStr");
        }

        #endregion

        #region Report Management
        public void Rpt_Expanded(Expander expander)
        {
            // The expander's Tag carries the ReportModel, and any other tag is ignored.
            ReportModel reportModel = expander.Tag as ReportModel;
            if (null != reportModel)
            {
                if (reportModel.IsBodyRefreshed())
                {
                    OnPropertyChanged("KbList");
                    OnPropertyChanged("LineList");
                }
                if (reportModel.IsDetailsRefreshed())
                {
                    OnPropertyChanged("DetailList");
                    // FindName looks up the expander named DetailExpander and opens it when found;
                    // a null result is skipped.
                    Expander expander1 = expander.FindName("DetailExpander") as Expander;
                    if (null != expander1)
                    {
                        expander1.IsExpanded = true;
                    }
                }
            }
        }

        public void Details_Expanded(ReportModel model)
        {
            if (null != model && model.IsDetailsRefreshed())
            {
                OnPropertyChanged("DetailList");
            }
        }

        public void CopyReport(ReportModel reportModel)
        {
            if (null != reportModel)
            {
                StringBuilder strBuilder = new StringBuilder();

                // The report writes its text into the builder, and the whole text then goes to the
                // clipboard as plain text.
                reportModel.CopyToClipboard(strBuilder);

                SdClipboard.SetData(DataFormats.Text, strBuilder.ToString());
            }
        }

        public void CopyProductReportAll(ReportModel reportModel)
        {
            StringBuilder strBuilder = new StringBuilder();

            // Copies every report of the product that owns the given report, not only that report;
            // the report must not be null.
            ProductModel repModelCol = reportModel.Parent;
            foreach (ReportModel repModel in repModelCol.ReportList)
            {
                repModel.CopyToClipboard(strBuilder);
            }

            SdClipboard.SetData(DataFormats.Text, strBuilder.ToString());
        }

        public void CopyProductReportAll(ProductModel prodModel)
        {
            StringBuilder strBuilder = new StringBuilder();

            foreach (ReportModel repModel in prodModel.ReportList)
            {
                repModel.CopyToClipboard(strBuilder);
            }

            SdClipboard.SetData(DataFormats.Text, strBuilder.ToString());
        }

        public void CopyReportAll()
        {
            StringBuilder strBuilder = new StringBuilder();

            // Covers only the products in ProductList, which are those that had reports at the
            // last Display.
            foreach (ProductModel prodModel in ProductList)
            {
                foreach (ReportModel repModel in prodModel.ReportList)
                {
                    repModel.CopyToClipboard(strBuilder);
                }
            }
            SdClipboard.SetData(DataFormats.Text, strBuilder.ToString());
        }
        #endregion

        public void SetTranslation()
        {
            // The app's ISO code and one language-database handle serve every product, and the
            // handle is closed afterwards.
            string iso = Alvovio.Diag.Framework.App.Current.Iso;
            using (var dbLang = Alvovio.Diag.Framework.App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                foreach (ProductModel productModel in ProductList)
                {
                    productModel.SetTranslation(iso, dbLang);
                }
            }
        }

        internal void CreateGrid(Grid grid, Style textWithReportStyle)
        {
            // A grid that already has row definitions is left as it is, so its columns are built
            // only once; the grid's Tag supplies the RptTestMultipleCol data.
            if (grid.RowDefinitions.Count == 0)
            {
                new MultiColGrid(grid, textWithReportStyle, grid.Tag as RptTestMultipleCol);
            }
        }

        /// <summary>
        /// Selects which view the tab shows; Display sets it after each rebuild.
        /// </summary>
        public enum DisplayTheItem
        {
            TabContent,
            NoProducts,
            NoReports
        };
        
    }
}
