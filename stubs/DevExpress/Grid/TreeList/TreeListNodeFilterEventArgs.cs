// Plain stand-in for the DevExpress tree list node filter event (DevExpress.Xpf.Grid.TreeList).
namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListNodeFilterEventArgs
    {
        public TreeListNode Node { get; }

        public bool Handled { get; set; }
    }

    public delegate void TreeListNodeFilterEventHandler(object sender, TreeListNodeFilterEventArgs e);
}
