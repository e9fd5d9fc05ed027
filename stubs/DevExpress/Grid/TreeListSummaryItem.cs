// Plain stand-in for the DevExpress tree list summary item.
namespace DevExpress.Xpf.Grid
{
    public class TreeListSummaryItem : GridSummaryItem
    {
        public bool Visible { get; set; } = true;

        public string ShowInColumn { get; set; }

        public object Tag { get; set; }
    }

    public class TreeListSummaryItemCollection : System.Collections.ObjectModel.ObservableCollection<TreeListSummaryItem>
    {
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }
}
