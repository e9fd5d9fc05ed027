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
        /// Closes the open company.
        /// </summary>
        void CloseCompany();
    }

    public class ShellNavigator : IShellNavigator
    {
        /// <summary>
        /// The items chosen from each list; a list with no entry is closed without a choice.
        /// </summary>
        public Dictionary<string, IList<object>> Selections { get; } = new Dictionary<string, IList<object>>();

        public void Choose(string listName, object owner, Action<IList<object>> chosen, Action closed)
        {
            if (this.Selections.TryGetValue(listName, out IList<object> selection))
                chosen?.Invoke(selection);
            else
                closed?.Invoke();
        }

        public bool CompanyClosed { get; private set; }

        public void CloseCompany() => this.CompanyClosed = true;
    }
}

namespace Sage.PL.Navigation.Interfaces.Parameters
{
    // Parameters of the host's navigation; the view layer's parameter forms pass none.
    internal static class NavigationParameters
    {
    }
}
