// Stand-in for the DevExpress layout serializer (DevExpress.Xpf.Core.Serialization): the layout
// version a control is given.
using System.Windows;

namespace DevExpress.Xpf.Core.Serialization
{
    public static class DXSerializer
    {
        public static readonly DependencyProperty LayoutVersionProperty =
            DependencyProperty.RegisterAttached("LayoutVersion", typeof(string), typeof(DXSerializer));

        public static string GetLayoutVersion(DependencyObject obj) => (string)obj.GetValue(LayoutVersionProperty);
    }
}
