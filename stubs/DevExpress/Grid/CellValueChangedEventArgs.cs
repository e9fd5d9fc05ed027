// Stand-in for the DevExpress grid's cell value event: the value typed in a cell and the one before it (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public object Value { get; }

        public object OldValue { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}
