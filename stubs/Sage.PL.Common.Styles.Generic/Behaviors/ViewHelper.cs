// Stand-in for the host's view helpers (Sage.PL.Common.Styles.Generic.Behaviors): closing the
// window that shows a view.
using System.Windows;
using System.Windows.Interop;

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public static class ViewHelper
    {
        /// <summary>
        /// Closes the window of the view; a window shown as a dialog gets the result.
        /// </summary>
        public static void CloseView(FrameworkElement view, bool dialogResult)
        {
            Window window = Window.GetWindow(view);
            if (window == null)
            {
                return;
            }

            if (ComponentDispatcher.IsThreadModal)
            {
                window.DialogResult = dialogResult;
            }

            window.Close();
        }
    }
}
