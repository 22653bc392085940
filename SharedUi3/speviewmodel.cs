/*
 * View model for the SPE view. Its constructor registers a menu button, using the SPE z-order
 * value both as its position and, cast, as its button id, with a normal and a gray icon. While the
 * view is loaded, the shared products view is hidden, and it is displayed again on unload.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;
using static Alvovio.Diag.Ui.ViewModel;

namespace Alvovio.Diag.Ui.Net3
{
    public class SPEViewModel : UserControlViewModel<SPE>
    {
        public SPEViewModel()
        {
            new MenuButton(this, (int)AppUi.ZOrder.SPE, (AppUi.Button)AppUi.ZOrder.SPE, "SPE",
                "/SharedUi3;component/Images/Reports_reflective_24.png", "/SharedUi3;component/Images/Reports_reflective_24_gray.png");

            this.Loaded += new ViewModelEventHandler(SPEViewModel_Loaded);
            this.Unloaded += new ViewModelEventHandler(SPEViewModel_Unloaded);
        }

        void SPEViewModel_Unloaded(object sender, object eventArgs)
        {
            ((AppUi3)AppUi.Current).ProductsViewUi.Display();
        }

        void SPEViewModel_Loaded(object sender, object eventArgs)
        {
            ((AppUi3)AppUi.Current).ProductsViewUi.Hide();
        }

    }
}
