/*
 * View model for the Home control that fills two widget columns and drives the Home menu button.
 * The widget lists and the button's product list are set on Created, and the product list is
 * displayed on Loaded, so Created must run before Loaded for the list to be there.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    public class HomeViewModel : UserControlViewModel<Home>
    {
        private MenuButton _MenuButton;

        public ObservableCollection<UserControl> WidgetCol0List { get; set; }
        public ObservableCollection<UserControl> WidgetCol1List { get; set; }

        public HomeViewModel()
        {
            this.Created += new ViewModelEventHandler(HomeViewModel_Created);
            this.Loaded += new ViewModelEventHandler(HomeViewModel_Loaded);

            _MenuButton = new MenuButton(this, 0, AppUi.Button.Home, AppUi.Button.Home.ToString(), "/AlvovioDiagUiNet3;component/Images/Home_reflective_24.png", "/AlvovioDiagUiNet3;component/Images/Home_reflective_24_gray.png");
            _MenuButton.Mode = FilterProductEventArgs.ModeType.Home;
        }

        void HomeViewModel_Created(object sender, object eventArgs)
        {
            WidgetCol0List = new ObservableCollection<UserControl>();
            WidgetCol0List.Add(new WidgetQuickScan());
            WidgetCol0List.Add(new WidgetTools());
            // Each column is a new collection instance, so the property change notices are needed
            // for bindings to pick the new lists up.
            OnPropertyChanged("WidgetCol0List");

            WidgetCol1List = new ObservableCollection<UserControl>();
            WidgetCol1List.Add(new WidgetSymHelp());
            WidgetCol1List.Add(new WidgetHealth());
            OnPropertyChanged("WidgetCol1List");

            _MenuButton.ProductList = AppUi.Current.ProductList;
        }

        void HomeViewModel_Loaded(object sender, object eventArgs)
        {
            _MenuButton.DisplayProductList();
        }
    }
}
