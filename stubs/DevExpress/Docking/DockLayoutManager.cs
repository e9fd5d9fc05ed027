// Stand-in for the DevExpress docking (DevExpress.Xpf.Docking): the layout manager, groups and
// panels only hold their content; nothing docks.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
    }

    /// <summary>
    /// A group stacks its groups and panels.
    /// </summary>
    public class LayoutGroup : StackPanel
    {
    }

    public class LayoutPanel : ContentControl
    {
        public bool ShowCaption { get; set; } = true;

        public bool AllowClose { get; set; } = true;
    }
}
