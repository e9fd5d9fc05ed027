// Stand-in for the tree list node wrapper that the data-aware export hands out as a row.
namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListNodeWrapper
    {
        public TreeListNodeWrapper(TreeListNode node)
        {
            this.Node = node;
        }

        public TreeListNode Node { get; }
    }
}
