/*
 * Pairs the About form with a view model and adds nothing to FormViewModel's setup.
 */
namespace Alvovio.Diag.Ui.Net2 {
    internal class AboutViewModel : FormViewModel<About> {
        public AboutViewModel() {

        }
    }
}
