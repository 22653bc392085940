/*
 * Adapts a pair of delegates to ICommand so view models can expose actions to WPF bindings.
 */
using System;
using System.Windows.Input;

namespace Alvovio.Diag.Ui.Net3
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // The execute delegate is required; a null canExecute means the command is always
            // enabled.
            if (execute == null) { throw new ArgumentNullException("execute"); }
            this._execute = execute;
            this._canExecute = canExecute;
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Subscribers are forwarded to CommandManager.RequerySuggested, so WPF re-queries
        /// CanExecute on its own cues and the command never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion
    }
}
