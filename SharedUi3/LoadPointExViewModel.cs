/*
 * Drives the extended load point page, showing either the reputation-database element or the
 * no-reputation element depending on whether LPA status reports complete. The parameterless
 * constructor registers an LPA submenu button and load handlers that hide the products view while
 * the page is shown. The other constructor only stores the home-page references. Both constructors
 * run Init, which reads the status once, and the submenu command switches the page to the complete
 * state.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System;
    using System.Windows;
    using Framework;
    using Os;

    public class LoadPointExViewModel : UserControlViewModel<LoadPointEx> {
        private ISMRHomeViewModel _ISMRHomeViewModel;

        protected SMRHomePageButton SMRHomePageButton { get;  private set; }
        public bool IsLpaComplete { get; set; }
        private LoadPointEx View { get { return Control as LoadPointEx; } }

        public LoadPointExViewModel() {
            base.Loaded += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(LoadPointExViewModel_Loaded);
            base.Unloaded += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(LoadPointExViewModel_Unloaded);

            MenuButton menuButton = new MenuButton(this, MenuButton.Type.MenuButton_SubMenu, AppUi.Button.LoadPoint, "LPA", "/SharedUi3;component/Images/Reports_reflective_24.png", "/SharedUi3;component/Images/Reports_reflective_24_gray.png");
            menuButton.SubCommand += new EventHandler<MenuButtonArgs>(SubCommand);

            Init();
        }
        public LoadPointExViewModel(ISMRHomeViewModel iSMRHomeViewModel, SMRHomePageButton sMRHomePageButton) {
            _ISMRHomeViewModel = iSMRHomeViewModel;
            SMRHomePageButton = sMRHomePageButton;
            Init();
        }
        private void Init() {
            // Status is read once here; later it changes only through SubCommand.
            IsLpaComplete = (new Os.LpaStatus().Status == Os.LpaStatus.StatusType.Complete ? true : false);
            OnPropertyChanged("IsLpaComplete");
            // The two elements are kept mutually exclusive, so exactly one of them is visible.
            View.LpaRepDb.Visibility = (IsLpaComplete == false ? Visibility.Collapsed : Visibility.Visible);
            View.LpaNoRepDb.Visibility = (IsLpaComplete == true ? Visibility.Collapsed : Visibility.Visible);
        }

        private void LoadPointExViewModel_Loaded(object sender, object eventArgs) {
            (AppUi.Current as AppUi3).ProductsViewUi.Hide();
        }

        private void LoadPointExViewModel_Unloaded(object sender, object eventArgs) {
            (AppUi.Current as AppUi3).ProductsViewUi.Display();
        }


        private void SubCommand(object sender, MenuButtonArgs e) {
            // Unlike Init, this uses Hidden for the other element, so it keeps its layout space.
            View.LpaRepDb.Visibility = Visibility.Visible;
            View.LpaNoRepDb.Visibility = Visibility.Hidden;
            IsLpaComplete = true;
            OnPropertyChanged("IsLpaComplete");
        }
    }
}
