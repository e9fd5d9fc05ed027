// Stand-in for the host's shell navigation (Sage.PL.App.Interfaces, Sage.PL.Navigation): no list
// is shown; a chooser answers with the selection its caller (a test, the example host) set.
using System;
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces
{
    /// <summary>
    /// Opens the host's windows.
    /// </summary>
    public interface IShellNavigator
    {
        /// <summary>
        /// Shows the list to choose from; calls back with the chosen items, or calls <paramref name="closed"/> when nothing was chosen.
        /// </summary>
        void Choose(string listName, object owner, Action<IList<object>> chosen, Action closed);

        /// <summary>
        /// Shows the view in a modal window; the window's dialog result.
        /// </summary>
        bool? ShowDialog(object view, string title, Sage.PL.App.Interfaces.Enums.WindowLayoutType layoutType);
    }

    public class ShellNavigator : IShellNavigator
    {
        /// <summary>
        /// The items chosen from each list; a list with no entry is closed without a choice.
        /// </summary>
        public Dictionary<string, IList<object>> Selections { get; } = new Dictionary<string, IList<object>>();

        /// <summary>
        /// Answers a dialog in place of the user: acts on the view and gives the dialog result; no answer closes the dialog with false.
        /// </summary>
        public Func<object, bool?> DialogAnswer { get; set; }

        public bool? ShowDialog(object view, string title, Sage.PL.App.Interfaces.Enums.WindowLayoutType layoutType)
            => this.DialogAnswer?.Invoke(view) ?? false;

        public void Choose(string listName, object owner, Action<IList<object>> chosen, Action closed)
        {
            if (this.Selections.TryGetValue(listName, out IList<object> selection))
                chosen?.Invoke(selection);
            else
                closed?.Invoke();
        }
    }
}

namespace Sage.PL.Navigation.Interfaces.Parameters
{
    // Parameters of the host's navigation; the view layer's parameter forms pass none.
    internal static class NavigationParameters
    {
    }
}
