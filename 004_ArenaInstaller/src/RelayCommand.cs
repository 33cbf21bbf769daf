/*
 * Wraps delegates as a WPF ICommand. Execute hands its parameter to the action, CanExecute asks
 * the optional predicate, and CanExecuteChanged is routed to CommandManager.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace ArenaInstaller
{
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion // Fields

        #region Constructors

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is rejected here, so Execute can call it without a check.
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion // Constructors
        #region ICommand Members

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate, the command is always available.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join CommandManager.RequerySuggested, so WPF prompts bound controls to
            // re-query CanExecute; this class never raises the event itself.
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion // ICommand Members
    }
}
