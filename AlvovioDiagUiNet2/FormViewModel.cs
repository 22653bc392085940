/*
 * Creates a form of type T and ties its Shown, Leave and FormClosed events to ControlLoaded,
 * ControlUnloaded and Close. If the form implements IDataContext, the view model sets itself as
 * the form's data context. Show and ShowDialog then display it.
 */
namespace Alvovio.Diag.Ui.Net2 {
    #region "Using"

    using System;
    using System.Windows.Forms;

    #endregion "Using"

    public class FormViewModel<T> : ViewModel where T : Form {
        private T _Form;

        public override object Control { get { return _Form; } }

        public FormViewModel() {
            // Activator needs T to have a public parameterless constructor, or this throws.
            _Form = Activator.CreateInstance(typeof(T)) as T;
            if (typeof(IDataContext).IsAssignableFrom(_Form.GetType()) == true) {
                (_Form as IDataContext).DataContext = this;
            }
            _Form.Shown += ControlLoaded;
            _Form.Leave += ControlUnloaded;
            _Form.FormClosed += _Form_FormClosed;
        }

        private void _Form_FormClosed(object sender, FormClosedEventArgs e) {
            Close(sender);
        }

        public DialogResult ShowDialog() {
            return (Control as SdForm).ShowDialog();
        }

        public void Show() {
            (Control as SdForm).Show();
        }
    }
}
