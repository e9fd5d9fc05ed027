// Stand-in for the DevExpress docking layout group (DevExpress.Xpf.Docking): a panel that stacks
// its groups and panels.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class LayoutGroup : StackPanel
    {
    }
}
