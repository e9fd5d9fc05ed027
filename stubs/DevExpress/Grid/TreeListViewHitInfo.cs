// Plain stand-in for the DevExpress tree list hit information; nothing is drawn, so a point hits
// no row (DevExpress.Xpf.Grid.TreeList).
namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListViewHitInfo
    {
        public ColumnBase Column { get; internal set; }

        public bool InRow { get; internal set; }

        public bool InRowCell { get; internal set; }

        public bool InNodeCheckbox { get; internal set; }

        public bool InNodeExpandButton { get; internal set; }

        public bool InNodeIndent { get; internal set; }

        public int RowHandle { get; internal set; } = -1;
    }
}
