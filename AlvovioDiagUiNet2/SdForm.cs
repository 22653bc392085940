using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Base of the forms of this front end: it holds its view model as data context and
    /// translates the language keys of its texts.
    /// </summary>
    public class SdForm : Form, IDataContext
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
        /// The text of a language key in the language of the app, or the key itself.
        /// </summary>
        public string GetTranslation(string key)
        {
            return SdTranslation.Text(key);
        }
    }
}
