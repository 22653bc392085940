namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The Load Point Analysis results page of the main window: the results list with its menu
    /// button.
    /// </summary>
    internal class LoadPointExViewModel : SMRUiScanExVM
    {
        internal LoadPointExViewModel()
        {
            new MenuButton(this, AppUi.Button.LoadSavePoints.ToString()
                , "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24.png"
                , "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24_gray.png");
        }
    }
}
