// Plain stand-in for the DevExpress grid's selected item change (DevExpress.Xpf.Grid).
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(object newItem)
        {
            this.NewItem = newItem;
        }

        public object NewItem { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
}
