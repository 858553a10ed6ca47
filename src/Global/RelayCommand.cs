/*
 * Two WPF commands built from delegates: a typed one that casts the parameter to T, and an object
 * one that can also be told to refresh its enabled state on demand. Both forward CanExecuteChanged
 * to CommandManager.RequerySuggested, so WPF re-queries them on its own.
 */
namespace PeldeTor.Global
{
    using System;
    using System.Windows.Input;

    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
            _execute = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            // A command without an action is rejected at construction rather than failing on first
            // use.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // The cast throws when the parameter is not a T, and also when it is null and T is a
            // value type. With no predicate the command is always enabled.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
            _execute = execute;
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                // Subscribers are also kept in a local event so that RaiseCanExecuteChanged can
                // notify them at once, without waiting for CommandManager.
                this.CanExecuteChangedInternal += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                this.CanExecuteChangedInternal -= value;
            }
        }

        private event EventHandler CanExecuteChangedInternal;

        /// <summary>
        /// Call this after changing state that the predicate reads; it does nothing when no one has
        /// subscribed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.CanExecuteChangedInternal.Raise(this);
        }
    }
}
