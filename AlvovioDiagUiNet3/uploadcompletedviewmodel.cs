/*
 * View model for the upload-completed dialog that carries a Location value.
 */
namespace Alvovio.Diag.Ui.Net3
{
    internal class UploadCompletedViewModel : WindowViewModel<UploadCompleted>
    {
        internal UploadCompletedViewModel(UploadCompleted dialog)
            : base(dialog)
        {
        }

        public string Location { get; set; }

        /// <summary>
        /// Builds the window, sets Location through the window's view model and shows the window
        /// modally. It hides any inherited ShowDialog.
        /// </summary>
        internal new static void ShowDialog(string location)
        {
            UploadCompleted uploadCompleted = new UploadCompleted();
            uploadCompleted.ViewModel.Location = location;

            uploadCompleted.ShowDialog();
        }
    }
}
