/*
 * View model of the Save page. It registers the Save menu button, hides the product view while the
 * page is loaded, and shows it again on unload.
 */
using System.Windows;


namespace Alvovio.Diag.Ui.Net3
{
    public class SaveViewModel : UserControlViewModel<Save>
    {
        public SaveViewModel()
            : base()
        {
            Loaded += this.SaveViewModel_Loaded;
            Unloaded += this.SaveViewModel_Unloaded;

            // The Save enum value serves as the button's number, as its id and, through ToString,
            // as its name; the button gets a normal image and a gray image.
            new MenuButton(this, (int)AppUi.Button.Save, AppUi.Button.Save, AppUi.Button.Save.ToString(), "/AlvovioDiagUiNet3;component/Images/Home_reflective_24.png", "/AlvovioDiagUiNet3;component/Images/Home_reflective_24_gray.png");

        }

        void SaveViewModel_Unloaded(object sender, object eventArgs)
        {
            AppUi3 current = AppUi.Current as AppUi3;
            current.ProductsViewUi.Display();
        }

        void SaveViewModel_Loaded(object sender, object eventArgs)
        {
            AppUi3 current = AppUi.Current as AppUi3;
            current.ProductsViewUi.Hide();
        }
    }
}
