// Plain stand-in for the DevExpress tree list node iterator: walks nodes depth-first, parents first.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpf.Grid
{
    public class TreeListNodeIterator
    {
        private readonly Stack<TreeListNode> pending;
        private readonly bool expandedOnly;

        public TreeListNodeIterator(IEnumerable<TreeListNode> nodes, bool visibleOnly)
        {
            this.pending = new Stack<TreeListNode>(nodes.Reverse());
            this.expandedOnly = visibleOnly;
        }

        public TreeListNodeIterator(TreeListNode node, bool visibleOnly)
            : this(new[] { node }, visibleOnly)
        {
        }

        public TreeListNode Current { get; private set; }

        /// <summary>
        /// The next node; the children of a collapsed node are skipped when only expanded ones are walked.
        /// </summary>
        public bool MoveNext()
        {
            if (this.pending.Count == 0)
            {
                return false;
            }

            this.Current = this.pending.Pop();
            if (!this.expandedOnly || this.Current.IsExpanded)
            {
                for (int i = this.Current.Nodes.Count - 1; i >= 0; i--)
                {
                    this.pending.Push(this.Current.Nodes[i]);
                }
            }

            return true;
        }
    }
}
