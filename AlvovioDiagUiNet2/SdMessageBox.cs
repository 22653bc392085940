using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Message boxes of this front end: the tool's name is the caption unless one is given.
    /// </summary>
    internal static class SdMessageBox
    {
        internal static DialogResult Show(string text)
        {
            return MessageBox.Show(text, Alvovio.Help.UiNames.ThisApp);
        }

        internal static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        internal static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }

        internal static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    /// <summary>
    /// Message boxes whose text and caption may be language keys (such as "NoScanResults_LT"):
    /// keys are shown in the language of the app, other text as it is.
    /// </summary>
    internal static class LtMessageBox
    {
        internal static DialogResult Show(string text)
        {
            return Show(text, Alvovio.Help.UiNames.ThisApp, MessageBoxButtons.OK);
        }

        internal static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK);
        }

        internal static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(LtStringEx.Translate(text), LtStringEx.Translate(caption), buttons);
        }
    }
}
