using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Base of the user controls of this front end: it holds its view model as data context and
    /// translates the language keys of its texts.
    /// </summary>
    public class SdUserControl : UserControl, IDataContext
    {
        object _DataContext;

        /// <summary>
        /// Raised each time the data context is set.
        /// </summary>
        public event DataContextChangedEventHandler DataContextChanged;

        public object DataContext
        {
            get { return _DataContext; }
            set
            {
                _DataContext = value;
                if (DataContextChanged != null)
                {
                    DataContextChanged(this);
                }
            }
        }

        /// <summary>
        /// The text of a language key (such as "Ok_LT") in the language of the app. Without a
        /// session database, or for a key with no text, the key itself is returned.
        /// </summary>
        public string GetTranslation(string key)
        {
            return SdTranslation.Text(key);
        }
    }

    /// <summary>
    /// Looks language keys up in the session database for the forms and user controls.
    /// </summary>
    internal static class SdTranslation
    {
        internal static string Text(string key)
        {
            if (string.IsNullOrEmpty(key) || App.Current == null || App.Current.Sdb == null ||
                string.IsNullOrEmpty(App.Current.Sdb.FileNameInTemp))
            {
                return key;
            }

            try
            {
                using (DbLang dbLang = App.Current.OpenDbLang())
                {
                    return dbLang.Text(key, App.Current.Iso);
                }
            }
            catch (System.Exception)
            {
                // A database that cannot be read leaves the key as the text.
                return key;
            }
        }
    }
}
