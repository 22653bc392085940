using System.Windows.Controls;
using Alvovio.Diag.Framework;
using System;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Creates or adopts a UserControl of type T and makes this view model its DataContext.
    /// </summary>
    public class UserControlViewModel<T> : ViewModel where T : UserControl
    {
        private T _UserControl;
        
        public override object Control { get { return _UserControl; } }

        /// <summary>
        /// When AppUi.Current is null no control is created, so Control stays null and must not be
        /// used.
        /// </summary>
        public UserControlViewModel()
        {
            // We need to test for this because the Visual Studio Designer has problem loading the AppUi if we don't.
            if (AppUi.Current != null)
            {
                _UserControl = Activator.CreateInstance(typeof(T)) as T;
                Init();
            }
        }

        public UserControlViewModel(T userControl)
        {
            if (AppUi.Current != null)
            {
                _UserControl = userControl;
                Init();
            }
        }

        /// <summary>
        /// DataContext is set before hooking so bindings see this view model by the time Loaded
        /// fires.
        /// </summary>
        private void Init()
        {
            _UserControl.DataContext = this;
            HookEvents();
        }
    }
}
