// Small working replacement of Prism's commands (Prism.Commands): an ICommand that calls the
// delegates it is handed.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Command without a parameter.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;
        private Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => this.canExecuteMethod?.Invoke() ?? true;

        public void Execute(object parameter) => this.executeMethod();

        public void Execute() => this.executeMethod();

        public void RaiseCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/> whenever the property of the expression (<c>() => Property</c>) changes.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            var member = (MemberExpression)propertyExpression.Body;
            if (member.Expression is ConstantExpression owner && owner.Value is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == member.Member.Name)
                        this.RaiseCanExecuteChanged();
                };
            }

            return this;
        }

        /// <summary>
        /// The command can execute while the observed property is true.
        /// </summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            this.canExecuteMethod = canExecuteExpression.Compile();
            return this.ObservesProperty(canExecuteExpression);
        }
    }

    /// <summary>
    /// Command with a parameter of type <typeparamref name="T"/>.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => this.canExecuteMethod?.Invoke((T)parameter) ?? true;

        public void Execute(object parameter) => this.executeMethod((T)parameter);
    }
}
