// Plain stand-in for the DevExpress tree list node: the row's object, its place in the tree, its
// check box and expansion.
using System;
using System.Collections.Generic;
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
    public class TreeListNode
    {
        private bool? isChecked = false;

        /// <summary>
        /// The view's report of a changed check box.
        /// </summary>
        internal Action<TreeListNode> CheckStateChanged { get; set; }

        public TreeListNode()
        {
        }

        public TreeListNode(object content)
        {
            this.Content = content;
        }

        public object Content { get; set; }

        public TreeListNode ParentNode { get; set; }

        public TreeListNodeCollection Nodes { get; } = new TreeListNodeCollection();

        public bool HasChildren => this.Nodes.Count > 0;

        /// <summary>
        /// The node's depth: 0 for a root.
        /// </summary>
        public int Level => this.ParentNode == null ? 0 : this.ParentNode.Level + 1;

        /// <summary>
        /// The node's number in the tree's order, parents before their children.
        /// </summary>
        public int Id { get; internal set; }

        public int RowHandle => this.Id;

        public bool IsExpanded { get; set; }

        public bool IsCheckBoxEnabled { get; set; } = true;

        public DefaultBoolean IsExpandButtonVisible { get; set; } = DefaultBoolean.Default;

        /// <summary>
        /// Shown when every parent is expanded.
        /// </summary>
        public bool IsVisible => this.ParentNode == null || (this.ParentNode.IsExpanded && this.ParentNode.IsVisible);

        /// <summary>
        /// The node's check box; a change is reported by the view's NodeCheckStateChanged.
        /// </summary>
        public bool? IsChecked
        {
            get => this.isChecked;
            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    this.CheckStateChanged?.Invoke(this);
                }
            }
        }
    }

    /// <summary>
    /// The child nodes of a node or the root nodes of a view.
    /// </summary>
    public class TreeListNodeCollection : List<TreeListNode>
    {
    }
}
