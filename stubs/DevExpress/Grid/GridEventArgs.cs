// Plain stand-in for the DevExpress grid's event data (DevExpress.Xpf.Grid): items source changes,
// selection changes, custom sorting and custom display text of a column.
using System;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public enum ColumnSortMode
    {
        Default,
        Value,
        DisplayText,
        Custom
    }

    /// <summary>
    /// Empty here, unlike DevExpress's own, which gives the old and new items source.
    /// </summary>
    public class ItemsSourceChangedEventArgs : EventArgs
    {
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    /// <summary>
    /// DevExpress's own also gives both rows and the sort order.
    /// </summary>
    public class CustomColumnSortEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }

        public object Value1 { get; set; }

        public object Value2 { get; set; }

        public int Result { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }

        public object Value { get; set; }

        public string DisplayText { get; set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
}
