/*
 * Drives the shared window that shows the selected menu button's page: assigning Panel clears the
 * SymHelpView children, adds the given element and forces a layout pass, so each assignment leaves
 * exactly one page in the panel.
 */
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    public class SharedWindowViewModel : UserControlViewModel<SharedWindow>
    {
        internal UIElement Panel
        {
            private get
            {
                return null;
            }
            // WPF throws if the element already has a visual parent elsewhere, so a page control
            // can sit in only one panel at a time.
            set
            {
                (Control as SharedWindow).SymHelpView.Children.Clear();
                (Control as SharedWindow).SymHelpView.Children.Add(value);
                (Control as SharedWindow).SymHelpView.UpdateLayout();
            }
        }

        public SharedWindowViewModel() : base()
        {
            Created += SharedWindowViewModel_Created;
        }

        void SharedWindowViewModel_Created(object sender, object eventArgs)
        {
        }
    }
}
