using System;
using System.Collections.ObjectModel;
using System.Reflection;
using Alvovio.Diag.Framework;
namespace Alvovio.Diag.Ui.Net3
{
    public class AboutViewModel : WindowViewModel<About>
    {
        public string Version
        {
            get
            {
                Assembly asm = Assembly.GetEntryAssembly();
                AssemblyName name = asm.GetName();
                return name.Version.ToString();
            }
        }

        public string Title
        {
            get
            {
                return App.Current.TitleWithMajorVersion;
            }
        }

        public string Copyright { get { return "Copyright(c) 2009-" + DateTime.Today.Year.ToString(); } }
        public ObservableCollection<AboutData> DisplayList { get; set; }

        public string TempFile
        {
            get
            {
                // Returns an empty string instead of null, so a binding always gets text.
                if (App.Current.Sdb.FileNameInTemp != null)
                    return App.Current.Sdb.FileNameInTemp;

                return string.Empty;
            }
        }


        public AboutViewModel():base()
        {
            DisplayList = new ObservableCollection<AboutData>();
            if (!string.IsNullOrEmpty(App.Current.Sdb.FileNameInTemp))
                DisplayList.Add(new AboutData("Database File:", App.Current.Sdb.FileNameInTemp));

            // GetType().Equals matches only that exact type, so a subclass of Net4.UserSettings
            // adds no data folder row.
            if (AppUi.Current.Settings != null && AppUi.Current.Settings.GetType().Equals(typeof(Net4.UserSettings)))
            {
                DisplayList.Add(new AboutData("Data Folder:", (AppUi.Current.Settings as Net4.UserSettings).UserDataFolder));
            }
            OnPropertyChanged("DisplayList");
        }
    }
}
