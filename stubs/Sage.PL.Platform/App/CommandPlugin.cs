// Stand-in for the host's command plug-in contract (Sage.PL.App.Interfaces.Commands): a command a
// card index shows in its menus.
namespace Sage.PL.App.Interfaces.Commands
{
    public interface ICommandPlugin
    {
        string HeaderInfo { get; }
    }

    /// <summary>
    /// A command of the card index of <typeparamref name="T"/>.
    /// </summary>
    public interface ICommandPlugin<T> : ICommandPlugin
    {
    }
}
