// Plain stand-in for the DevExpress tree list node event.
namespace DevExpress.Xpf.Grid
{
    public class TreeListNodeEventArgs
    {
        public TreeListNodeEventArgs(TreeListNode node)
        {
            this.Node = node;
        }

        public TreeListNode Node { get; }
    }

    public delegate void TreeListNodeEventHandler(object sender, TreeListNodeEventArgs e);
}
