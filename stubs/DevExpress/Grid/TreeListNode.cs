// Plain stand-in for the DevExpress tree list node: its place in the tree and its check box.
using System.Collections.Generic;

namespace DevExpress.Xpf.Grid
{
    public class TreeListNode
    {
        public TreeListNode ParentNode { get; set; }

        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();

        public bool HasChildren => this.Nodes.Count > 0;

        /// <summary>
        /// The node's depth: 0 for a root.
        /// </summary>
        public int Level => this.ParentNode == null ? 0 : this.ParentNode.Level + 1;

        public bool IsCheckBoxEnabled { get; set; } = true;
    }
}
