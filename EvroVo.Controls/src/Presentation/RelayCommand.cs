/*
 * Wraps a delegate as a WPF command that is always executable and runs the delegate with the
 * command parameter.
 */
using System;
using System.Windows.Input;

namespace EvroVo.Controls.Presentation
{
    /// <summary>
    /// A command that runs an action with its parameter.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            // A null action fails here, not later in Execute.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// Handlers go to CommandManager.RequerySuggested, so WPF's own requery triggers reach
        /// bound controls.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
