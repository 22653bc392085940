using System;
using System.Windows.Forms;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Message boxes whose text and caption may be language keys (such as "SymHelp_LT"): keys are
    /// shown in the language of the app, other text as it is.
    /// </summary>
    internal static class LtMessageBox
    {
        internal static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(Translate(text), Translate(caption), buttons);
        }

        /// <summary>
        /// The text of a language key in the app's language; a key that cannot be read comes back
        /// as it is.
        /// </summary>
        static string Translate(string key)
        {
            if (string.IsNullOrEmpty(key) || !Framework.Language.IsTextType(key, Framework.Language.Type.LT))
            {
                return key;
            }

            try
            {
                using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new ObjectName()))
                {
                    return dbLang.Text(key, App.Current.Iso);
                }
            }
            catch (Exception)
            {
                return key;
            }
        }
    }
}
