/*
 * Declares a view model contract for showing a window modally.
 */
namespace Alvovio.Diag.Ui.Net3
{
    public interface IWindowViewModel
    {
        bool? ShowDialog();
    }
}
