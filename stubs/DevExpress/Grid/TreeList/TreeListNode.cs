// Stand-in for the DevExpress tree list node (DevExpress.Xpf.Grid.TreeListNode): a row of the tree with
// its child nodes, level, check and expand state.
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A node of the tree list: its row (Content), its parent and children.
    /// </summary>
    public class TreeListNode
    {
        public TreeListNode()
        {
            this.Nodes = new TreeListNodeCollection(this);
        }

        public TreeListNode(object content) : this()
        {
            this.Content = content;
        }

        /// <summary>
        /// The node's number in its tree list, unique while the list's nodes live.
        /// </summary>
        public int Id { get; internal set; }

        public object Content { get; set; }

        public TreeListNode ParentNode { get; internal set; }

        public TreeListNodeCollection Nodes { get; }

        /// <summary>
        /// 0 for a root node, the parent's level plus one for a child.
        /// </summary>
        public int Level => this.ParentNode == null ? 0 : this.ParentNode.Level + 1;

        private bool? isChecked = false;

        /// <summary>
        /// A change is reported to the view's NodeCheckStateChanged handlers.
        /// </summary>
        public bool? IsChecked
        {
            get => this.isChecked;
            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    this.View?.RaiseNodeCheckStateChanged(this);
                }
            }
        }

        public bool IsExpanded { get; set; }

        public DefaultBoolean IsExpandButtonVisible { get; set; } = DefaultBoolean.Default;

        /// <summary>
        /// Shown when every ancestor is expanded and the list's filter keeps it.
        /// </summary>
        public bool IsVisible => !this.IsFilteredOut && (this.ParentNode == null || (this.ParentNode.IsExpanded && this.ParentNode.IsVisible));

        /// <summary>
        /// The node's place among the shown rows; -1 (invalid handle) when it is not shown.
        /// </summary>
        public int RowHandle => this.View?.GetRowHandle(this) ?? -1;

        internal bool IsFilteredOut { get; set; }

        /// <summary>
        /// The view that shows the node (held by its contract, so a node is usable without WPF).
        /// </summary>
        internal ITreeListNodeOwner View { get; set; }
    }

    /// <summary>
    /// What a node asks of the view that shows it.
    /// </summary>
    internal interface ITreeListNodeOwner
    {
        int GetRowHandle(TreeListNode node);

        void RaiseNodeCheckStateChanged(TreeListNode node);
    }
}
