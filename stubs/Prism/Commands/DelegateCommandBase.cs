// Stand-in for Prism.Commands.DelegateCommandBase (Prism.Core 6), not served: only the members EvroVo calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// An ICommand over delegates. CanExecuteChanged is raised on the SynchronizationContext the
    /// command was made on (the UI thread), whichever thread calls RaiseCanExecuteChanged.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }
            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            {
                synchronizationContext.Post(o => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);

        /// <summary>
        /// Raises CanExecuteChanged whenever the object the expression starts from announces the
        /// property the expression ends with (for () => this.A.B, "B" raised by this).
        /// </summary>
        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            var member = propertyExpression.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property.", nameof(propertyExpression));
            }
            var propertyName = member.Member.Name;
            Expression root = member;
            while (root is MemberExpression && ((MemberExpression)root).Expression is MemberExpression)
            {
                root = ((MemberExpression)root).Expression;
            }
            var owner = ((MemberExpression)root).Expression;
            var source = owner == null ? null : Expression.Lambda<Func<object>>(Expression.Convert(owner, typeof(object))).Compile()() as INotifyPropertyChanged;
            if (source != null)
            {
                source.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == propertyName)
                    {
                        RaiseCanExecuteChanged();
                    }
                };
            }
        }
    }
}
