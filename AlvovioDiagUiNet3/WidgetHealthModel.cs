/*
 * Empty model type for the health widget; it holds no state.
 */
namespace Alvovio.Diag.Ui.Net3
{
    public class WidgetHealthModel : ViewModel
    {
        public WidgetHealthModel()
        {
        }
    }
}
