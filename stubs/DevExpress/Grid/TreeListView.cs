// Plain stand-in for the DevExpress tree list view (DevExpress.Xpf.Grid): the grid's rows as a tree
// by their key and parent fields; a node's children and its expansion behave as such.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public class TreeListNode
    {
        public int RowHandle { get; set; }

        public object Content { get; set; }

        public bool HasChildren { get; set; }

        public bool IsExpanded { get; set; }
    }

    /// <summary>
    /// The rows of the grid (a row handle is a row's index) as nodes; a node has children when a row
    /// names its key in the parent field.
    /// </summary>
    public class TreeListView : DataViewBase
    {
        private readonly Dictionary<object, TreeListNode> nodes = new Dictionary<object, TreeListNode>();

        public string KeyFieldName { get; set; }

        public string ParentFieldName { get; set; }

        public TreeListNode GetNodeByRowHandle(int rowHandle)
        {
            var rows = this.Owner?.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (rowHandle < 0 || rowHandle >= rows.Count)
            {
                return null;
            }

            object row = rows[rowHandle];
            if (!this.nodes.TryGetValue(row, out TreeListNode node))
            {
                object key = Field(row, this.KeyFieldName);
                node = new TreeListNode { RowHandle = rowHandle, Content = row, HasChildren = rows.Any(r => Equals(Field(r, this.ParentFieldName), key)) };
                this.nodes[row] = node;
            }

            return node;
        }

        /// <summary>
        /// The focused row's node.
        /// </summary>
        public List<TreeListNode> GetSelectedRows() => new[] { this.GetNodeByRowHandle(this.FocusedRowHandle) }.Where(n => n != null).ToList();

        /// <summary>
        /// The row under the element: the row whose data the element shows.
        /// </summary>
        public TreeListViewHitInfo CalcHitInfo(DependencyObject element)
        {
            object row = (element as FrameworkElement)?.DataContext;
            int rowHandle = this.Owner?.ItemsSource?.Cast<object>().ToList().IndexOf(row) ?? -1;
            return new TreeListViewHitInfo { RowHandle = rowHandle, InRowCell = rowHandle >= 0 };
        }

        private static object Field(object row, string name) => name == null ? null : row.GetType().GetProperty(name)?.GetValue(row);
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListViewHitInfo
    {
        public bool InRowCell { get; set; }

        public int RowHandle { get; set; }
    }
}
