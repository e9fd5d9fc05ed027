// Stand-in for the host platform's focus contract (Sage.PL.App.Interfaces): the host gives a view
// the keyboard focus when it activates the view's window.
namespace Sage.PL.App.Interfaces
{
    public interface IKeyboardFocusable
    {
        void SetKeyboardFocus();
    }
}
