// Stand-in for the DevExpress core button (DevExpress.Xpf.Core.SimpleButton): a plain WPF button.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class SimpleButton : Button
    {
    }
}
