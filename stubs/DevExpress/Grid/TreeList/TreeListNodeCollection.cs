// Stand-in for the DevExpress tree list node collection: the child nodes of a node or the root
// nodes of a tree list view.
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Nodes of one parent; an added node takes the collection's owner as its parent.
    /// </summary>
    public class TreeListNodeCollection : Collection<TreeListNode>
    {
        private readonly TreeListNode owner;

        public TreeListNodeCollection(TreeListNode owner = null)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TreeListNode item)
        {
            item.ParentNode = this.owner;
            base.InsertItem(index, item);
        }
    }
}
