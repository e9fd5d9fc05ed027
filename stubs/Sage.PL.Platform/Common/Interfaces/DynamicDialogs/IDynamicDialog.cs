// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): a built dialog.
using System.Windows;

namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public interface IDynamicDialog
    {
        /// <summary>
        /// Shows the dialog; a modal one returns when it is closed, after the callback of the button it was closed with.
        /// </summary>
        void ShowDialog(bool modal, Size? size = null, bool resizable = false, bool topmost = false, bool showInTaskbar = false);
    }
}
