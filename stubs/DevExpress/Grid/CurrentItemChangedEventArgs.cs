// Stand-in for the DevExpress grid's current item event (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// The focused row moved from one item to another.
    /// </summary>
    public class CurrentItemChangedEventArgs : EventArgs
    {
        public object OldItem { get; }

        public object NewItem { get; }
    }

    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);
}
