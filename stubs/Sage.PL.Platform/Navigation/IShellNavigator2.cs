// Stand-in for the host's dialog windows (Sage.PL.Navigation.Interfaces); the host hands it in.
using System.Windows;
using Sage.PL.App.Interfaces.Enums;

namespace Sage.PL.Navigation.Interfaces
{
    /// <summary>
    /// How a view is shown in its window.
    /// </summary>
    public class OpenViewParams
    {
        public string Title { get; set; }

        public WindowLayoutType WindowLayoutType { get; set; }

        public Size Size { get; set; }
    }

    public interface IShellNavigator2
    {
        /// <summary>
        /// Shows the view in a modal window; the window's dialog result when it closes.
        /// </summary>
        bool? ShowDialog(object view, OpenViewParams openViewParams);
    }
}
