/*
 * Builds the Information page's summary flow document and keeps it in step with the product
 * selection. The constructor registers a menu button and Loaded/Unloaded handlers. On load, the
 * view model subscribes to the application's product-selection event, fills the button's product
 * list from distinct document short names, and then builds the document. Each selection change
 * rebuilds it from the OS summary plus the selected products' documents and raises a property
 * change so bindings refresh. Unloading removes the subscription.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;

    using Framework;
    using Tables;

    public class InformationViewModel : UserControlViewModel<Information> {
        /// <summary>
        /// Menu entry created in the constructor; SetProductFilter replaces its product list on
        /// every load.
        /// </summary>
        private MenuButton _MenuButton;

        /// <summary>
        /// Set by CreateDoc, and keeps its previous value when building fails.
        /// </summary>
        public FlowDocument SummaryDoc { get; private set; }

        public InformationViewModel() {
            base.Loaded += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(InformationViewModel_Loaded);
            base.Unloaded += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(InformationViewModel_Unloaded);
            _MenuButton = new MenuButton(this, MenuButton.Type.MenuButton, AppUi.Button.Information, "Information",
                                         "/SharedUi3;component/Images/Reports_reflective_24.png",
                                         "/SharedUi3;component/Images/Reports_reflective_24_gray.png");
        }
        private void InformationViewModel_Unloaded(object sender, object eventArgs) {
            (AppUi.Current as AppUi3).ProductSelectionChanged -= new AppUi.ProductSelectionChangedEventHandler(InformationViewModel_ProductSelectionChanged);
        }

        private void InformationViewModel_Loaded(object sender, object eventArgs) {
            (AppUi.Current as AppUi3).ProductSelectionChanged += new AppUi.ProductSelectionChangedEventHandler(InformationViewModel_ProductSelectionChanged);
            SetProductFilter();
            CreateDoc();
        }

        private void SetProductFilter() {
            using (Db db = App.Current.Sdb.OpenDb()) {
                Sql<SdFlowDocTbl> sql = new Sql<SdFlowDocTbl>(db);
                // Distinct short names make each product appear once in the button's list.
                sql.AddFieldKeyword(SdFlowDocTbl.ShortName, SqlInst.Keyword.Distinct);
                _MenuButton.ProductList = new List<Product>();

                DataTable dataTable = sql.ExecuteRows();
                foreach (DataRow row in dataTable.Rows) {
                    if (IsValidProduct(row.ItemArray[0].ToString())) {
                        _MenuButton.ProductList.Add(new Product(row.ItemArray[0].ToString()));
                    }
                }
                _MenuButton.DisplayProductList();
            }
        }

        private bool IsValidProduct(string shortName) {
            // Empty names and "Os" are excluded because CreateDoc adds the OS summary separately.
            if (string.IsNullOrEmpty(shortName) || shortName.Equals("Os")) {
                return false;
            }
            return true;
        }

        private void InformationViewModel_ProductSelectionChanged() {
            CreateDoc();
        }

        private void CreateDoc() {
            using (Db db = App.Current.Sdb.OpenDb()) {
                List<FlowDoc> flowDocList = new List<FlowDoc>();
                try {
                    // The OS summary comes first, ahead of the selected products' documents.
                    flowDocList.Add(FlowDoc.Lookup(db, "OsSummary"));
                    SqlWhere where = new SqlWhere();
                    where.And(SdFlowDocTbl.ShortName, SqlWhere.Operator.In, SqlWhere.InString(AppUi.Current.SelectedProductsShortName.ToArray()));
                    flowDocList.AddRange(FlowDoc.LookupList(db, where));

                    SummaryDoc = FlowDoc3.CreateSummary(db, flowDocList);
                } catch(Exception) {
                    // Not possible to display flow documents.
                }
            }
            // This is raised even after a failure, so the view re-reads whichever document
            // SummaryDoc still holds.
            OnPropertyChanged("SummaryDoc");
        }
    }
}
