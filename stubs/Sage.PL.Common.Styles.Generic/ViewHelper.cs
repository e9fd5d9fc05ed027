// Plain stand-in for the host's view helper (Sage.PL.Common.Styles.Generic.Behaviors): closing a view
// closes the window that shows it.
using System.Windows;

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public static class ViewHelper
    {
        /// <summary>
        /// Closes the window of the view.
        /// </summary>
        public static void CloseView(this FrameworkElement view, bool result)
        {
            Window window = Window.GetWindow(view);
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
