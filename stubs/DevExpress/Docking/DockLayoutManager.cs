// Stand-in for the DevExpress docking (DevExpress.Xpf.Docking): the layout manager, groups and
// panels only hold their content; nothing docks.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
    }

    public class LayoutGroup : ContentControl
    {
    }

    public class LayoutPanel : ContentControl
    {
        public bool ShowCaption { get; set; } = true;
    }
}
