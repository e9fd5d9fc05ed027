// Stand-in for the hit information of the DevExpress tree list view (DevExpress.Xpf.Grid.TreeList).
namespace DevExpress.Xpf.Grid.TreeList
{
    /// <summary>
    /// Where a point of the view lies; nothing is drawn, so only the row is known.
    /// </summary>
    public class TreeListViewHitInfo
    {
        public TreeListViewHitInfo(int rowHandle)
        {
            this.RowHandle = rowHandle;
        }

        public int RowHandle { get; }

        public bool InRow => this.RowHandle >= 0;

        public bool InNodeExpandButton { get; set; }

        public bool InNodeIndent { get; set; }

        public bool InNodeCheckbox { get; set; }

        /// <summary>
        /// The column at the point; null when none is known.
        /// </summary>
        public TreeListColumn Column { get; set; }
    }
}
