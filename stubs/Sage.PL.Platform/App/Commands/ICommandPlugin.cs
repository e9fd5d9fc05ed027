// Stand-in for the host platform's command plug-ins (Sage.PL.App.Interfaces.Commands): the commands
// the host hands a card index (its menu items and shortcuts).
namespace Sage.PL.App.Interfaces.Commands
{
    /// <summary>
    /// A command of a card index; its menu text. The host's commands also carry IsVisibleInContextMenu,
    /// InputBindings and WrappedCommand, which the view models read by reflection.
    /// </summary>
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
