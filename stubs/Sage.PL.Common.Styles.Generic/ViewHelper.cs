// Plain stand-in for the host's view helper (Sage.PL.Common.Styles.Generic.Behaviors): closing a view
// closes the window that shows it; a dialog closes with the result.
using System;
using System.Windows;

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public static class ViewHelper
    {
        /// <summary>
        /// Closes the window of the view: a dialog with the result, another window plainly.
        /// </summary>
        public static void CloseView(this FrameworkElement view, bool dialogResult)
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
