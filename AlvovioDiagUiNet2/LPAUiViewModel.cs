/*
 * A variant of the SMR window view model for load point analysis. It sets its title and, once the
 * form is created, takes the form's panel and installs LPAUiMainViewModel before showing home.
 */
namespace Alvovio.Diag.Ui.Net2
{
    public class LPAUiViewModel : SMRUiViewModel
    {
        #region Fields
        public const string LpaTitle = "Alvovio Load Point Analysis";
       #endregion

        #region Public Methods

        public LPAUiViewModel()
        {
            Created += LPAUiViewModel_Created;
            Title = LpaTitle;
        }

        /// <summary>
        /// DisplayHome uses both Panel and UiMainViewModel, so they are assigned before it is
        /// called.
        /// </summary>
        void LPAUiViewModel_Created(object sender, object eventArgs)
        {
            Panel = (Control as SMRUi).Panel;
            UiMainViewModel = new LPAUiMainViewModel(this);

            DisplayHome();
        }

        #endregion
    }
}
