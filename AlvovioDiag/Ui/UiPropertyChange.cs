/*
 * Base class for UI objects that raise property change notices, with a helper that fills a string
 * property from translated text.
 */
using System.ComponentModel;
using System.Reflection;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui
{
    public abstract class UiPropertyChange : INotifyPropertyChanged
    {
        /// <summary>
        /// Starting with an empty handler means the event has a target even before anyone
        /// subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected UiPropertyChange()
        {
        }

        public void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Finds the public property by name through reflection. A name that does not exist leaves
        /// propertyInfo null, and the SetValue call then throws; Product passes DisplayName here.
        /// </summary>
        public void SetTextForProperty(DbLang dbLang, string propertyName, string isoName)
        {
            PropertyInfo propertyInfo = GetType().GetProperty(propertyName);
            propertyInfo.SetValue(this, dbLang.Text(isoName, App.Current.Iso), null);
            OnPropertyChanged(propertyName);
        }
    }
}
