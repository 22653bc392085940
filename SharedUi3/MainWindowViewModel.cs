/*
 * View model behind the main window: exposes the window title and current SDBZ file as bindable
 * properties, reads status bar visibility from the current AppUi3, and forwards window closing to
 * the app UI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class MainWindowViewModel : WindowViewModel<MainWindow>
    {
        public string Title
        {
            get { return _Title; }
            internal set 
            {
                _Title = value;
                OnPropertyChanged("Title"); 
            }
        }
        string _Title;

        public string CurrentSDBZFile
        {
            get { return _currentSDBZFile; }
            set 
            {
                // Notifies only on a real change, so setting the same value twice raises no event.
                if (_currentSDBZFile != value)
                {
                    _currentSDBZFile = value;
                    OnPropertyChanged("CurrentSDBZFile");
                }
            }
        }
        private string _currentSDBZFile;

        public virtual Visibility StatusBarVisibility
        {
            get { return (AppUi.Current as AppUi3).StatusBarVisibility; }
            // The empty setter discards writes; the value always comes from
            // AppUi3.StatusBarVisibility.
            private set { }
        }

        public MainWindowViewModel(MainWindow window)
            : base(window)
        {
            Closing += new EventHandler(MainWindowViewModel_Closing);
        }

        void MainWindowViewModel_Closing(object sender, EventArgs eventArgs)
        {
            AppUi.Current.OnClosing(sender, eventArgs);
        }
    }
}
