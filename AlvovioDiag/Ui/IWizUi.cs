namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Interface for a wiz to display itself on a UI. Pages should use instances of this one for this reason specifically.
    /// </summary>
    public interface IWizUi
    {
        #region Methods

        /// <summary>
        /// Tells the UI it should invidualy display all of the wizard's buttons.
        /// </summary>
        void DisplayWizButtons();

        /// <summary>
        /// Tells the UI to display all pages of a wizard at once -- wizard will update page visibility itself
        /// </summary>
        void DisplayWizPages();

        /// <summary>
        /// Tells the UI to display a page. Optional if <see cref="DisplayWizPages"/> can be called instead since this forces a single page at a time.
        /// </summary>
        /// <param name="page">The page to display</param>
        void DisplayWizPage(WizPageViewModel page);

        #endregion
    }
}
