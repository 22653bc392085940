/*
 * Pairs the Feedback form with a view model that sends a rating and a comment.
 */
namespace Alvovio.Diag.Ui.Net2 {
    #region "Using"


    #endregion "Using"

    internal class FeedbackViewModel : FormViewModel<Feedback> {
        public FeedbackViewModel() {

        }

        /// <summary>
        /// Sends first and then closes the form, which raises FormClosed and so runs the base
        /// class's Close handling.
        /// </summary>
        internal void SendFeedBack(int rating, string comment) {
            new FeedbackPing().Send(rating, comment);
            (Control as SdForm).Close();
        }
    }
}
