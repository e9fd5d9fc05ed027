// Stand-in for the host's view helper (Sage.PL.Common.Controls): closes the window that holds a view.
using System;
using System.Windows;

namespace Sage.PL.Common.Controls
{
    public static class ViewHelper
    {
        /// <summary>
        /// A dialog closes with the result; another window just closes.
        /// </summary>
        public static void CloseView(FrameworkElement view, bool result)
        {
            Window window = Window.GetWindow(view);
            if (window == null)
            {
                return;
            }

            try
            {
                window.DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                window.Close();
            }
        }
    }
}
