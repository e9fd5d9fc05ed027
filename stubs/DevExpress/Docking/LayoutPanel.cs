// Stand-in for the DevExpress docking panel (DevExpress.Xpf.Docking): a content control with the
// caption and close options the views set.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class LayoutPanel : ContentControl
    {
        public bool ShowCaption { get; set; }

        public bool AllowClose { get; set; }
    }
}
