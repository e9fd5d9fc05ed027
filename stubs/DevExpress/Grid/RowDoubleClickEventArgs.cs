// Stand-in for the DevExpress grid's row double click event and what was hit (DevExpress.Xpf.Grid).
using System;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// What lies under a point of a grid: the row and the column.
    /// </summary>
    public class GridViewHitInfoBase
    {
        public int RowHandle { get; }

        public GridColumn Column { get; }
    }

    public class RowDoubleClickEventArgs : EventArgs
    {
        public GridViewHitInfoBase HitInfo { get; }
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
}
