// Stand-in for the DevExpress grid's row element and the asynchronous load indicator shown in a row.
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class RowControl : Control
    {
    }

    public class AsyncButtonContentControl : ContentControl
    {
    }
}
