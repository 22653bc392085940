namespace Alvovio.Diag.Ui.Net2
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Holds the control of a user control view model for the ViewModel base, so that
    /// UserControlViewModel&lt;T&gt; can give its derived classes the control typed as T.
    /// </summary>
    public abstract class UserControlViewModel : ViewModel
    {
        System.Windows.Forms.Control _Control;

        public override object Control { get { return _Control; } }

        /// <summary>
        /// Makes this view model the data context of the control.
        /// </summary>
        protected void SetControl(System.Windows.Forms.Control control)
        {
            _Control = control;
            IDataContext dataContext = control as IDataContext;
            if (dataContext != null)
            {
                dataContext.DataContext = this;
            }
        }

        /// <summary>
        /// The first showing of the control raises Created and Loaded; its disposal closes the
        /// view model.
        /// </summary>
        protected void HookEvents()
        {
            UserControl userControl = _Control as UserControl;
            if (userControl != null)
            {
                userControl.Load += ControlLoaded;
            }
            else
            {
                _Control.HandleCreated += ControlLoaded;
            }
            _Control.Disposed += Control_Disposed;
        }

        void Control_Disposed(object sender, EventArgs e)
        {
            ControlUnloaded(sender, e);
            Close(sender);
        }
    }

    /// <summary>
    /// View model of a user control (or any other control) of type T.
    /// </summary>
    public class UserControlViewModel<T> : UserControlViewModel where T : System.Windows.Forms.Control
    {
        /// <summary>
        /// The control, typed.
        /// </summary>
        public new T Control { get { return base.Control as T; } }

        /// <summary>
        /// Creates the control (T needs a public parameterless constructor) and takes its Load
        /// and Dispose as the view model's Created/Loaded and Closed.
        /// </summary>
        public UserControlViewModel()
        {
            SetControl(Activator.CreateInstance(typeof(T)) as T);
            HookEvents();
        }

        /// <summary>
        /// Adopts a control that made its own view model. Such a control drives the view model
        /// itself: it hands over its parts and calls the view model's own Created method.
        /// </summary>
        public UserControlViewModel(T control)
        {
            SetControl(control);
        }
    }
}
