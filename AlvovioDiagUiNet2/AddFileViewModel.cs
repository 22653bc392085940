/*
 * Holds the add dialog's mode and result. IsDir, fixed when the object is built, chooses between a
 * folder browser and a file dialog, and Browse writes the pick into the form's text box.
 */
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;

namespace Alvovio.Diag.Ui.Net2 {
  [Localize]
  internal class AddFileViewModel : FormViewModel<AddFile> {

    public string Destination { get; set; }

    public bool IsDir { get; private set; }

    internal AddFileViewModel(bool isDir) {
      IsDir = isDir;
    }

    internal void Browse() {
      if (IsDir) {
        (Control as AddFile).txtDestination.Text = SdFolderBrowserDialog.ShowDialog();
      } else {
        var ofd = new OpenFileDialog();
        ofd.CheckFileExists = true;
        ofd.CheckPathExists = true;

        var result = ofd.ShowDialog();

        // A Yes result is taken as success, the same as OK.
        if (result == DialogResult.OK || result == DialogResult.Yes) {
          (Control as AddFile).txtDestination.Text = ofd.FileName;
        }
      }
    }
  }
}
