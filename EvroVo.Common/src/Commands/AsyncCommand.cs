/*
 * Wraps an asynchronous delegate as a UI command that disables itself while its work runs. The
 * factory methods adapt delegates without a token or parameter into the single (token, parameter)
 * form that the constructor stores. ExecuteAsync sets isExecuting and raises CanExecuteChanged
 * before and after the work, so bound controls query CanExecute again.
 */
using EvroVo.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Common.Commands
{
    /// <summary>
    /// A command whose work is asynchronous. It cannot execute again while its work runs, so a
    /// second click during a login or a search does nothing.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<CancellationToken, object, Task> command;
        /// <summary>
        /// True from the start of ExecuteAsync until its work ends; CanExecute returns the
        /// opposite.
        /// </summary>
        private bool isExecuting;

        protected AsyncCommand(Func<CancellationToken, object, Task> command)
        {
            this.command = command;
        }

        public event EventHandler CanExecuteChanged;

        public static AsyncCommand Create(Func<Task> command)
        {
            return new AsyncCommand((token, parameter) => command());
        }

        public static AsyncCommand Create(Func<CancellationToken, Task> command)
        {
            return new AsyncCommand((token, parameter) => command(token));
        }

        /// <summary>
        /// AsyncCommandWithParameter casts the parameter to T, or passes default(T) when it is
        /// null.
        /// </summary>
        public static AsyncCommandWithParameter<object> Create(Func<CancellationToken, object, Task> command)
        {
            return new AsyncCommandWithParameter<object>(command);
        }

        public static AsyncCommandWithParameter<T> Create<T>(Func<CancellationToken, T, Task> command)
        {
            return new AsyncCommandWithParameter<T>(command);
        }

        public bool CanExecute(object parameter)
        {
            return !isExecuting;
        }

        /// <summary>
        /// Execute returns at the first await, so await ExecuteAsync directly to see when the work
        /// completes or fails.
        /// </summary>
        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(object parameter)
        {
            isExecuting = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                // The work always receives CancellationToken.None.
                await command(CancellationToken.None, parameter);
            }
            finally
            {
                // Because this runs in finally, the command becomes executable again even when the
                // work throws.
                isExecuting = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
