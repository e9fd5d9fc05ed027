// Stand-in for the host's command helper (Sage.PL.Common.Controls.Helpers): the view and the control
// that the host's card index commands run on.
using System.Windows;

namespace Sage.PL.Common.Controls.Helpers
{
    public static class CommandHelper
    {
        public static readonly DependencyProperty MainViewProperty =
            DependencyProperty.RegisterAttached("MainView", typeof(object), typeof(CommandHelper));

        public static readonly DependencyProperty MainControlProperty =
            DependencyProperty.RegisterAttached("MainControl", typeof(object), typeof(CommandHelper));
    }
}
