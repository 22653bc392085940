/*
 * Declares the view model contract for showing and leaving the home screen.
 */
namespace Alvovio.Diag.Ui.Net3
{
    public interface ISMRHomeViewModel
    {
        GlobalSmr.FinalResultType FinalResult { get; }
        void DisplayHome();
        void ExitHome(GlobalSmr.FinalResultType finalResult);
    }
}
