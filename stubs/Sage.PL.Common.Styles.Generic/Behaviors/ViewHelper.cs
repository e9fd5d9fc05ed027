// Stand-in for the host's view helpers (Sage.PL.Common.Styles.Generic.Behaviors): closing the
// window that shows a view.
using System;
using System.Windows;

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public static class ViewHelper
    {
        /// <summary>
        /// A dialog closes with the result; another window just closes.
        /// </summary>
        public static void CloseView(FrameworkElement view, bool dialogResult)
        {
            Window window = Window.GetWindow(view);
            if (window == null)
            {
                return;
            }

            try
            {
                window.DialogResult = dialogResult;
            }
            catch (InvalidOperationException)
            {
                window.Close();
            }
        }
    }
}
