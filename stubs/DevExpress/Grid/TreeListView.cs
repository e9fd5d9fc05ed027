// Plain stand-in for the DevExpress tree list view: the view a grid shows its rows in as a tree;
// it raises the node filter event it is handed a node for.
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public class TreeListView : TableView
    {
        /// <summary>
        /// Raised for each node while the tree is filtered; a handler that sets Handled decides the node.
        /// </summary>
        public event TreeListNodeFilterEventHandler CustomNodeFilter;

        public void RaiseCustomNodeFilter(TreeListNodeFilterEventArgs e) => this.CustomNodeFilter?.Invoke(this, e);
    }
}
