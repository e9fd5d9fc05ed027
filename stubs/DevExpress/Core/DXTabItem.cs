// Stand-in for the DevExpress tab (DevExpress.Xpf.Core): the WPF tab.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXTabItem : TabItem
    {
    }
}
