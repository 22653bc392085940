using System.Windows;
using System;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Creates or adopts a Window of type T, binds it to this view model and owns it to the main
    /// window.
    /// </summary>
    public class WindowViewModel<T> : ViewModel where T : Window
    {
        private T _Window;

        public override object Control { get { return _Window; } }

        public WindowViewModel()
        {
            // We need to test for this because the Visual Studio Designer has problem loading the AppUi if we don't.
            if (AppUi.Current != null)
            {
                _Window = Activator.CreateInstance(typeof(T)) as T;
                Init();
            }
        }

        public WindowViewModel(T window)
        {
            // We need to test for this because the Visual Studio Designer has problem loading the AppUi if we don't.
            if (AppUi.Current != null)
            {
                _Window = window;
                Init();
            }
        }

        private void Init()
        {
            _Window.DataContext = this;

            // A window cannot own itself, and in silent mode no owner is set so nothing is
            // parented to a main window.
            if (System.Windows.Application.Current.MainWindow != _Window && IsSilentMode == false)
                _Window.Owner = System.Windows.Application.Current.MainWindow;

            HookEvents();
        }

        public void CloseWindow()
        {
            _Window.Close();
        }
        public bool? ShowDialog()
        {
            return _Window.ShowDialog();
        }
        /// <summary>
        /// Runs the view model without showing the window, through the base Silent helper.
        /// </summary>
        public bool? RunSilent()
        {
            return base.Silent(this, null, true);
        }
    }
}
