/*
 * Drives the load point page by registering an LPA submenu button and reading LPA status once in
 * the constructor. That status decides whether the SMRUiScan element or the LpaNoRepDb element is
 * shown. The products view is hidden while the page is loaded and displayed again on unload, and
 * the submenu command forces the complete state.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System;
    using System.Windows;
    using Framework;
    using Os;

    public class LoadPointViewModel : UserControlViewModel<LoadPoint> {
        public bool IsLpaComplete { get; set; }

        public LoadPointViewModel() {
            base.Loaded += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(LoadPointViewModel_Loaded);
            base.Unloaded += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(LoadPointViewModel_Unloaded);

            MenuButton menuButton = new MenuButton(this, MenuButton.Type.MenuButton_SubMenu, AppUi.Button.Run, "LPA", "/SharedUi3;component/Images/Reports_reflective_24.png", "/SharedUi3;component/Images/Reports_reflective_24_gray.png");
            menuButton.SubCommand += new EventHandler<MenuButtonArgs>(SubCommand);
            // Complete shows the scan element and hides the no-reputation element, and any other
            // status does the reverse, using Hidden so layout space is kept.
            IsLpaComplete = (new Os.LpaStatus().Status == Os.LpaStatus.StatusType.Complete ? true : false);
            OnPropertyChanged("IsLpaComplete");
            (Control as LoadPoint).SMRUiScan.Visibility = (IsLpaComplete == false ? Visibility.Hidden : Visibility.Visible);
            (Control as LoadPoint).LpaNoRepDb.Visibility = (IsLpaComplete == true ? Visibility.Hidden : Visibility.Visible);
        }

        private void LoadPointViewModel_Unloaded(object sender, object eventArgs) {
            (AppUi.Current as AppUi3).ProductsViewUi.Display();
        }

        private void LoadPointViewModel_Loaded(object sender, object eventArgs) {
            (AppUi.Current as AppUi3).ProductsViewUi.Hide();
        }

        private void SubCommand(object sender, MenuButtonArgs e) {
            (Control as LoadPoint).SMRUiScan.Visibility = Visibility.Visible;
            (Control as LoadPoint).LpaNoRepDb.Visibility = Visibility.Hidden;
            // Raised after the visibility change so bindings on IsLpaComplete see the forced
            // complete state.
            IsLpaComplete = true;
            OnPropertyChanged("IsLpaComplete");
        }
    }
}
