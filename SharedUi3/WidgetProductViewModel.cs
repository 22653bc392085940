/*
 * Builds the product widget's list once the view model is created. Each application product is
 * wrapped with its scan data and a translation for the current language, and the list is published
 * through a property change.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System.Collections.ObjectModel;
    using Framework;
    using Tables;

    internal class WidgetProductViewModel : UserControlViewModel<WidgetProduct> {
        public ObservableCollection<ProductScanStatus> ProductList { get; private set; }

        internal WidgetProductViewModel(WidgetProduct widgetProduct)
            : base(widgetProduct) {
            base.Created += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(WidgetProductViewModel_Created);
        }
        private void WidgetProductViewModel_Created(object sender, object eventArgs) {
            // The data and language databases stay open only while scans and translations are
            // attached to each product.
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
            using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new ObjectName(this))) {
                // A new collection replaces any earlier one, so bindings depend on the change
                // notification raised below.
                ProductList = new ObservableCollection<ProductScanStatus>();
                foreach (Product product in AppUi.Current.ProductList) {
                    ProductList.Add(new ProductScanStatus(product).SetScans(db).SetTranslation(App.Current.Iso, dbLang));
                }
            }
            OnPropertyChanged("ProductList");
        }
    }
}
