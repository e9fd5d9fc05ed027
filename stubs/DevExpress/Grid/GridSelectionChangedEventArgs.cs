// Stand-in for the DevExpress grid's selection change event.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);
}
