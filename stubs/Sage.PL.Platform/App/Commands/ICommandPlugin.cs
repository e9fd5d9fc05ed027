// Stand-in for the host platform's toolbar command (Sage.PL.App.Interfaces.Commands): a command the
// host shows in a window's toolbar or menu.
using System.Windows.Input;

namespace Sage.PL.App.Interfaces.Commands
{
    public interface ICommandPlugin
    {
        string HeaderInfo { get; }
    }

    public interface ICommandPlugin<T> : ICommandPlugin, ICommand
    {
    }
}
