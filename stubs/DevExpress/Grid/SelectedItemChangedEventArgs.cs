// Stand-in for the DevExpress grid's selected item event (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object oldItem, object newItem)
        {
            this.OldItem = oldItem;
            this.NewItem = newItem;
        }

        public object OldItem { get; }

        public object NewItem { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
}
