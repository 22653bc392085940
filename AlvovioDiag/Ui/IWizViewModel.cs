namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Interface for containing a wizard.
    /// </summary>
    public interface IWizViewModel
    {
        #region Members

        /// <summary>
        /// The wizard.
        /// </summary>
        IWiz Wiz { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Tells the UI this panel is active and the UI should be focused on it.
        /// </summary>
        void DisplayWizPanel();

        /// <summary>
        /// Tells the UI this panel should disappear.
        /// </summary>
        void Close();

        #endregion
    }
}
