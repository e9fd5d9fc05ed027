// Stand-in for the DevExpress grid's custom sort event: two values of a column to compare.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class CustomColumnSortEventArgs : RoutedEventArgs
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

        /// <summary>
        /// The order of the values when the handler sets Handled.
        /// </summary>
        public int Result { get; set; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
}
