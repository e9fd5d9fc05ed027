// Stand-in for the DevExpress tab control (DevExpress.Xpf.Core): the WPF tab control.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXTabControl : TabControl
    {
    }
}
