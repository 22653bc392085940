using System;
using System.ComponentModel;
using System.Threading;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Base of every view model of both front ends. The front ends forward the events of their
    /// control (form, window or user control) to ControlLoaded, ControlUnloaded and
    /// ControlClosing; the view model turns them into Created (first load only), Loaded,
    /// Unloaded, Closing and Closed. Silent runs the view model without showing its control.
    /// </summary>
    public abstract class ViewModel : UiPropertyChange
    {
        public delegate void ViewModelEventHandler(object sender, object eventArgs);

        /// <summary>
        /// Raised once, on the first load of the control (or at the start of a silent run), so
        /// handlers can use controls assigned after construction.
        /// </summary>
        public event ViewModelEventHandler Created;
        public event ViewModelEventHandler Loaded;
        public event ViewModelEventHandler Unloaded;
        public event EventHandler Closing;
        public event ViewModelEventHandler Closed;

        bool _IsCreated;
        bool _IsClosed;
        bool _IsSilent;

        /// <summary>
        /// Set by Close; a silent run that waits for the view model returns when it is set.
        /// </summary>
        readonly ManualResetEvent _ClosedEvent = new ManualResetEvent(false);

        protected ViewModel()
        {
        }

        /// <summary>
        /// The control this view model drives; front ends override it with their form, window or
        /// user control. Null when there is none.
        /// </summary>
        public virtual object Control { get { return null; } }

        /// <summary>
        /// True while the view model runs through Silent, or when the whole application runs
        /// silently (-s), so no window is shown or owned.
        /// </summary>
        public bool IsSilentMode
        {
            get
            {
                return _IsSilent || (Framework.App.Current != null && Framework.App.Current.IsSilentMode);
            }
        }

        /// <summary>
        /// Detaches the handlers a front end attached to its control; called when the view model
        /// closes. The base attaches none.
        /// </summary>
        public virtual void UnHookEvents()
        {
        }

        /// <summary>
        /// Work done instead of user interaction when the view model runs silently; a view model
        /// that runs silently overrides it and calls Close when its work is done.
        /// </summary>
        public virtual void RunningSilent(object sender, object eventArgs)
        {
        }

        /// <summary>
        /// The control was shown: Created is raised the first time only, then Loaded.
        /// </summary>
        protected void ControlLoaded(object sender, EventArgs e)
        {
            if (!_IsCreated)
            {
                _IsCreated = true;
                if (Created != null)
                {
                    Created(sender, e);
                }
            }

            if (Loaded != null)
            {
                Loaded(sender, e);
            }
        }

        protected void ControlUnloaded(object sender, EventArgs e)
        {
            if (Unloaded != null)
            {
                Unloaded(sender, e);
            }
        }

        /// <summary>
        /// The window is about to close; handlers may cancel through the CancelEventArgs.
        /// </summary>
        protected void ControlClosing(object sender, CancelEventArgs e)
        {
            if (Closing != null)
            {
                Closing(sender, e);
            }
        }

        /// <summary>
        /// The view model is done: the control events are detached, Closed is raised once and a
        /// silent run waiting for it returns.
        /// </summary>
        public void Close(object sender)
        {
            if (_IsClosed)
            {
                return;
            }
            _IsClosed = true;

            if (Control != null)
            {
                UnHookEvents();
            }

            if (Closed != null)
            {
                Closed(sender, null);
            }

            _ClosedEvent.Set();
        }

        /// <summary>
        /// Runs the view model without showing its control: Created and Loaded are raised as if
        /// it had been shown, then RunningSilent does the work. With waitForClose the call
        /// returns only once the view model has closed (like a modal dialog); background workers
        /// started meanwhile complete on pool threads, so a blocked UI thread cannot stall them.
        /// Returns whether the view model has closed.
        /// </summary>
        public bool? Silent(object sender, object eventArgs, bool waitForClose = false)
        {
            _IsSilent = true;

            SynchronizationContext context = SynchronizationContext.Current;
            if (waitForClose)
            {
                SynchronizationContext.SetSynchronizationContext(null);
            }

            try
            {
                ControlLoaded(sender, EventArgs.Empty);
                RunningSilent(sender, eventArgs);

                if (waitForClose)
                {
                    _ClosedEvent.WaitOne();
                }
            }
            finally
            {
                if (waitForClose)
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }

            return _IsClosed;
        }
    }
}
