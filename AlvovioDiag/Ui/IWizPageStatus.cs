namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// An interface for holding the state of a page in speciic instances.
    /// </summary>
    public interface IWizPageStatus
    {
        /// <summary>
        /// Notifies the page that its done status has changed
        /// </summary>
        /// <param name="isCurrentPage">true if this page is the one the user is on, false if its a past page</param>
        /// <param name="pageIsDone">The new, updated, done status</param>
        void UpdateIsDone(bool isCurrentPage, bool pageIsDone);
    }
}
