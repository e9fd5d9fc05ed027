// Stand-in for DevExpress.XtraGrid.ColumnSortMode: how a grid column sorts its values.
namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Default,
        Value,
        DisplayText,
        Custom
    }
}
