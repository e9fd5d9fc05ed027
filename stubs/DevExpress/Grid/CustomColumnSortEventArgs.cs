// Stand-in for the DevExpress grid's custom sort: the two values a column compares and the result
// its handler sets.
using System;

namespace DevExpress.Xpf.Grid
{
    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, object value1, object value2)
        {
            this.Column = column;
            this.Value1 = value1;
            this.Value2 = value2;
        }

        public GridColumn Column { get; }

        public object Value1 { get; }

        public object Value2 { get; }

        public int Result { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
}
