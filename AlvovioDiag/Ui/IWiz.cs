using System.Collections.Generic;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Interface for wrapping all peices of a wiz into a single cog
    /// </summary>
    public interface IWiz
    {
        #region Members

        /// <summary>
        /// List of buttons which exist at the bottom of the wizard
        /// </summary>
        List<WizButton> ButtonList { get; }

        /// <summary>
        /// A list of all pages which exist in a wiz.
        /// </summary>
        List<WizPageViewModel> PageList { get; }

        /// <summary>
        /// The current page being shown.
        /// </summary>
        WizPageViewModel CurrentPage { get; }

        /// <summary>
        /// If not null, the previous page shown.
        /// </summary>
        WizPageViewModel PreviousPage { get; }


        #endregion

        #region Methods

        /// <summary>
        /// Called when the wizard has been opened and it can display the first page.
        /// </summary>
        void DisplayFirstPage();

        /// <summary>
        /// Disables all wizard buttons.
        /// </summary>
        void DisableButtons();

        /// <summary>
        /// Enables all wizard buttons.
        /// </summary>
        void RenableButtons();

        /// <summary>
        /// Event handler for dealing with a button click
        /// </summary>
        /// <param name="type">The defining <see cref="WizButton.ButtonType"/> this button represents</param>
        void ButtonClick(WizButton.ButtonType type);

        #endregion
    }
}
