using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    // HomeReadOnlyViewModel<HomeReadOnly>
    internal class HomeReadOnlyViewModel : UserControlViewModel<HomeReadOnly>
    {
        internal ScanStatus ScanStatus { get; set; }

        internal HomeReadOnlyViewModel()
        {
            // The button is only constructed; the instance is not kept, so anything it needs must
            // happen through its constructor and this view model. It is the Home button, the key
            // AddButton and CreateMenuButtons look for.
            MenuButton button = new MenuButton(this, AppUi.Button.Home.ToString(),
                "Alvovio.Diag.Ui.Net2.Images.Home_reflective_24.png",
                "Alvovio.Diag.Ui.Net2.Images.Home_reflective_24_gray.png");
        }

        /// <summary>
        /// Assumes ScanStatus is set and its DataContext is a ScanStatusViewModel; otherwise this
        /// throws.
        /// </summary>
        internal void Init()
        {
            (ScanStatus.DataContext as ScanStatusViewModel).Update();
        }
    }
}
