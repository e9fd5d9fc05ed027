// Stand-in for the host's toolbar command wrapper (Sage.PL.Common.Controls.Commands): runs the
// wrapped command while both predicates allow it; keeps its tooltip, caption and icon name.
using System;
using System.Windows.Input;
using Sage.PL.App.Interfaces.Commands;

namespace Sage.PL.Common.Controls.Commands
{
    public class GesturedCommandWrapperPlugin<T> : ICommandPlugin<T>
    {
        private readonly ICommand command;
        private readonly Func<bool> canExecute;
        private readonly Func<bool> isEnabled;

        public GesturedCommandWrapperPlugin(ICommand command, Func<bool> canExecute, Func<bool> isEnabled)
        {
            this.command = command;
            this.canExecute = canExecute;
            this.isEnabled = isEnabled;
        }

        public event EventHandler CanExecuteChanged
        {
            add => this.command.CanExecuteChanged += value;
            remove => this.command.CanExecuteChanged -= value;
        }

        public string ToolbarTipContent { get; set; }

        public string HeaderInfo { get; set; }

        public string ImageSourceName { get; set; }

        public bool CanExecute(object parameter) => this.canExecute() && this.isEnabled() && this.command.CanExecute(parameter);

        public void Execute(object parameter) => this.command.Execute(parameter);
    }
}
