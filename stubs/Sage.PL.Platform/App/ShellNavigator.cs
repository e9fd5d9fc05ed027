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

        void ShowError(string message);

        /// <summary>
        /// Shows the view in a dialog window; the result the window was closed with.
        /// </summary>
        bool? ShowDialog(object view, string title, Enums.WindowLayoutType layoutType);

        /// <summary>
        /// Opens the view registered under the name for the window's parameters.
        /// </summary>
        void OpenView(string viewName, IUniqueElement uniqueElement);
    }

    public class ShellNavigator : IShellNavigator
    {
        /// <summary>
        /// The items chosen from each list; a list with no entry is closed without a choice.
        /// </summary>
        public Dictionary<string, IList<object>> Selections { get; } = new Dictionary<string, IList<object>>();

        public List<string> Errors { get; } = new List<string>();

        /// <summary>
        /// The result every dialog closes with; cancelled unless its caller set another.
        /// </summary>
        public bool? DialogResult { get; set; } = false;

        /// <summary>
        /// The views opened, with their windows.
        /// </summary>
        public List<KeyValuePair<string, IUniqueElement>> Opened { get; } = new List<KeyValuePair<string, IUniqueElement>>();

        public void ShowError(string message) => this.Errors.Add(message);

        public bool? ShowDialog(object view, string title, Enums.WindowLayoutType layoutType) => this.DialogResult;

        public void OpenView(string viewName, IUniqueElement uniqueElement) => this.Opened.Add(new KeyValuePair<string, IUniqueElement>(viewName, uniqueElement));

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
