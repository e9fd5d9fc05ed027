// Stand-in for the DevExpress tree list node iterator: walks nodes depth first.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Walks the nodes depth first, parents before their children; with <c>visibleOnly</c> the
    /// children of a collapsed node are skipped.
    /// </summary>
    public class TreeListNodeIterator
    {
        private readonly Stack<TreeListNode> pending = new Stack<TreeListNode>();
        private readonly bool visibleOnly;

        public TreeListNodeIterator(IEnumerable<TreeListNode> nodes, bool visibleOnly)
        {
            this.visibleOnly = visibleOnly;
            foreach (var node in nodes.Reverse())
            {
                this.pending.Push(node);
            }
        }

        /// <summary>
        /// Walks the node and all its descendants, the node first.
        /// </summary>
        public TreeListNodeIterator(TreeListNode node, bool visibleOnly) : this(new[] { node }, visibleOnly)
        {
        }

        public TreeListNode Current { get; private set; }

        public bool MoveNext()
        {
            if (this.pending.Count == 0)
            {
                this.Current = null;
                return false;
            }

            this.Current = this.pending.Pop();
            if (!this.visibleOnly || this.Current.IsExpanded)
            {
                foreach (var child in this.Current.Nodes.Reverse())
                {
                    this.pending.Push(child);
                }
            }

            return true;
        }
    }
}
