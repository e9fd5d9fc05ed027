// Stand-in for the DevExpress button (DevExpress.Xpf.Core): the WPF button.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class SimpleButton : Button
    {
    }
}
