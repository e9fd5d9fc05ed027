// Stand-in for the DevExpress WPF print preview (DevExpress.Xpf.Printing): a window that holds the
// document it is given; it draws no pages.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Printing
{
    public class DocumentPreviewControl : Control
    {
        public object DocumentSource { get; set; }
    }

    public class DocumentPreviewWindow : Window
    {
        public DocumentPreviewControl PreviewControl { get; } = new DocumentPreviewControl();
    }
}
