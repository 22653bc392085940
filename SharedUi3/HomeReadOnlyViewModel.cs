/*
 * View model for the read-only home page: on creation it fills two widget columns, and while
 * loaded it hides the products view and refreshes the report status widget, showing the products
 * view again on unload.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class HomeReadOnlyViewModel : UserControlViewModel<HomeReadOnly>
    {
        public ObservableCollection<UserControl> WidgetCol0List { get; set; }
        public ObservableCollection<UserControl> WidgetCol1List { get; set; }

        public HomeReadOnlyViewModel()
        {
            Created += new ViewModelEventHandler(HomeReadOnlyViewModel_Created);
            Loaded += new ViewModelEventHandler(HomeReadOnlyViewModel_Loaded);
            Unloaded += new ViewModelEventHandler(HomeReadOnlyViewModel_Unloaded);

            // Creates the Home menu button for this view at position 0, with its normal and grey
            // icons; the instance is not kept here.
            new MenuButton(this, 0, AppUi.Button.Home, "Home",
                "/SharedUi3;component/Images/Home_reflective_24.png",
                "/SharedUi3;component/Images/Home_reflective_24_gray.png");
        }

        void HomeReadOnlyViewModel_Created(object sender, object eventArgs)
        {
            // Both collections are replaced rather than cleared, so the property-change notices
            // are needed for bindings to pick up the new objects.
            WidgetCol0List= new ObservableCollection<UserControl>();
            WidgetCol0List.Add(new WidgetReportStatus());
            WidgetCol0List.Add(new WidgetCustomer());
            OnPropertyChanged("WidgetCol0List");

            WidgetCol1List = new ObservableCollection<UserControl>();
            WidgetCol1List.Add(new WidgetProduct());
            OnPropertyChanged("WidgetCol1List");
        }

        /// <summary>
        /// Depends on Created having put a WidgetReportStatus at index 0 of the first column, and
        /// on the current AppUi being an AppUi3.
        /// </summary>
        void HomeReadOnlyViewModel_Loaded(object sender, object eventArgs)
        {
            (AppUi.Current as AppUi3).ProductsViewUi.Hide();
            (WidgetCol0List[0] as WidgetReportStatus).Update(sender, eventArgs);
        }

        void HomeReadOnlyViewModel_Unloaded(object sender, object eventArgs)
        {
            (AppUi.Current as AppUi3).ProductsViewUi.Display();
        }
    }
}
