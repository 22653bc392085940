/*
 * Connects a WPF UserControl or Window to the shared view model base by turning their lifetime
 * events into calls to ControlLoaded, ControlUnloaded and ControlClosing. Subclasses supply
 * Control and must set it before calling HookEvents, which reads its runtime type. UnHookEvents
 * removes the same set of handlers that HookEvents adds.
 */
using System.Windows;
using System.Windows.Controls;

using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    public class ViewModel : Ui.ViewModel
    {
        private object _UserControl;

        public override object Control { get { return _UserControl; } }

        /// <summary>
        /// Removal works with new delegate instances because delegates compare equal when they
        /// point at the same method on the same object.
        /// </summary>
        public override void UnHookEvents()
        {
            if (typeof(UserControl).IsAssignableFrom(Control.GetType()))
            {
                (Control as UserControl).Loaded -= new RoutedEventHandler(ViewModel_Loaded);
                (Control as UserControl).Unloaded -= new RoutedEventHandler(ViewModel_Unloaded);
            }
            else if (typeof(Window).IsAssignableFrom(Control.GetType()))
            {
                (Control as Window).Loaded -= new RoutedEventHandler(ViewModel_Loaded);
                (Control as Window).Unloaded -= new RoutedEventHandler(ViewModel_Unloaded);
                (Control as Window).Closing -= new System.ComponentModel.CancelEventHandler(ViewModel_Closing);
            }
        }

        protected void HookEvents()
        {
            // Both branches hook Loaded and Unloaded; only a Window also gets Closing, and a
            // control of any other type is left unhooked.
            if (typeof(UserControl).IsAssignableFrom(Control.GetType()))
            {
                (Control as UserControl).Loaded += new RoutedEventHandler(ViewModel_Loaded);
                (Control as UserControl).Unloaded += new RoutedEventHandler(ViewModel_Unloaded);
            }
            else if (typeof(Window).IsAssignableFrom(Control.GetType()))
            {
                (Control as Window).Loaded += new RoutedEventHandler(ViewModel_Loaded);
                (Control as Window).Unloaded += new RoutedEventHandler(ViewModel_Unloaded);
                (Control as Window).Closing += new System.ComponentModel.CancelEventHandler(ViewModel_Closing);
            }
        }

        void ViewModel_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ControlClosing(sender, e);
        }

        void ViewModel_Unloaded(object sender, RoutedEventArgs e)
        {
            ControlUnloaded(sender, e);
        }

        /// <summary>
        /// Each handler passes its sender and arguments straight through to the matching base class
        /// method.
        /// </summary>
        void ViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            ControlLoaded(sender, e);
        }
    }
}
