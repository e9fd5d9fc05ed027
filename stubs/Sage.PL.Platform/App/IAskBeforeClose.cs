// Stand-in for the host platform's closing question (Sage.PL.App.Interfaces): the host asks a view
// before it closes the view's window.
namespace Sage.PL.App.Interfaces
{
    public interface IAskBeforeClose
    {
        /// <summary>
        /// False keeps the window open.
        /// </summary>
        bool CanClose();
    }
}
