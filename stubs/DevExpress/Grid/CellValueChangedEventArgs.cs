// Stand-in for the DevExpress grid's cell value event: the value typed in a cell and the one before it (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value, object oldValue)
        {
            this.RowHandle = rowHandle;
            this.Column = column;
            this.Value = value;
            this.OldValue = oldValue;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public object Value { get; }

        public object OldValue { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}
