/*
 * Wraps a parameterless or object-taking delegate as a WPF command, with an optional availability
 * check that takes no argument; WPF re-evaluates that check whenever CommandManager suggests a
 * requery.
 */
namespace PeldeTor.Global
{
    using System;
    using System.Windows.Input;

    public class ActionCommand : ICommand
    {
        private readonly Action execute;
        private readonly Action<object> executeParam;
        private readonly Func<bool> canExecute;

        /// <summary>
        /// Builds a command whose Execute ignores the command parameter; a null canExecuteFunc
        /// leaves the command always enabled.
        /// </summary>
        public ActionCommand(Action executeAction, Func<bool> canExecuteFunc)
        {
            this.execute = executeAction;
            this.canExecute = canExecuteFunc;
        }
        public ActionCommand(Action<object> executeAction, Func<bool> canExecuteFunc)
        {
            this.executeParam = executeAction;
            this.canExecute = canExecuteFunc;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        bool ICommand.CanExecute(object parameter)
        {
            if (this.canExecute != null)
                return this.canExecute();

            return true;
        }

        void ICommand.Execute(object parameter)
        {
            // The parameterless action wins when set; only the second constructor sets
            // executeParam, so only that form ever receives the parameter.
            if (this.execute != null)
                this.execute();

            else if (this.executeParam != null)
                this.executeParam(parameter);
        }
    }
}
