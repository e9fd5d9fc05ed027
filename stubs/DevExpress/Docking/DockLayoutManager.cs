// Stand-in for the DevExpress docking manager (DevExpress.Xpf.Docking): a content control that
// shows its layout group.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
    }
}
