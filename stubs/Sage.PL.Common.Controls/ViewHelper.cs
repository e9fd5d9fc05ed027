// Stand-in for the host's view helper (Sage.PL.Common.Controls): closes the window that holds a view.
using System.Windows;

namespace Sage.PL.Common.Controls
{
    public static class ViewHelper
    {
        public static void CloseView(FrameworkElement view, bool result)
        {
            Window.GetWindow(view)?.Close();
        }
    }
}
