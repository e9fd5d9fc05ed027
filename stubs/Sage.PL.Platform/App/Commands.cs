// Stand-in for the host's toolbar commands (Sage.PL.App.Interfaces): a command a view adds to the
// host's toolbar.
namespace Sage.PL.App.Interfaces.Commands
{
    /// <summary>
    /// A toolbar command of a view with the view model <typeparamref name="T"/>.
    /// </summary>
    public interface ICommandPlugin<T>
    {
    }
}
