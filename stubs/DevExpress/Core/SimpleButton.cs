// Stand-in for the DevExpress core button (DevExpress.Xpf.Core.SimpleButton): a plain WPF button.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    public class SimpleButton : Button
    {
    }
}
