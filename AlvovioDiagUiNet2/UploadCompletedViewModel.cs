/*
 * The static helper creates a new UploadCompleted form on each call, passing true to its
 * constructor. It sets the form's location text and shows it modally, blocking until the form
 * closes.
 */
using System.Windows.Forms;
using Alvovio.Diag.Ui.Net2.Dialog.UploadCompleted;

namespace Alvovio.Diag.Ui.Net2
{
    internal class UploadCompletedViewModel : FormViewModel<UploadCompleted>
    {
        #region ShowDialog

        internal static void ShowDialog(string location)
        {
            UploadCompleted uploadCompletedForm = new UploadCompleted(true);
            uploadCompletedForm.LocationText = location;
            uploadCompletedForm.ShowDialog();
        }

        #endregion
    }
}
