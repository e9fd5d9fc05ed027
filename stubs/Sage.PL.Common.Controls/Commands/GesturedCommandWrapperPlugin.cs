// Stand-in for the host's toolbar command wrapper (Sage.PL.Common.Controls.Commands): the toolbar
// button runs the wrapped command while it can execute.
using System;
using System.Windows.Input;
using Sage.PL.App.Interfaces.Commands;

namespace Sage.PL.Common.Controls.Commands
{
    public class GesturedCommandWrapperPlugin<T> : ICommandPlugin<T>, ICommand
    {
        private readonly ICommand command;
        private readonly Func<bool> canExecute;
        private readonly Func<bool> isVisible;

        public GesturedCommandWrapperPlugin(ICommand command, Func<bool> canExecute, Func<bool> isVisible)
        {
            this.command = command;
            this.canExecute = canExecute;
            this.isVisible = isVisible;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public string ToolbarTipContent { get; set; }

        public string HeaderInfo { get; set; }

        public string ImageSourceName { get; set; }

        public bool IsVisible => this.isVisible();

        public bool CanExecute(object parameter) => this.canExecute() && this.command.CanExecute(parameter);

        public void Execute(object parameter) => this.command.Execute(parameter);
    }
}
