// Plain stand-in for the host's window dialog result behaviour (Sage.PL.Common.Styles.Generic): the
// OSS procedure view attaches it and closes its window itself, so it sets no member of it.
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public class WindowDialogResult : Behavior<FrameworkElement>
    {
    }
}
