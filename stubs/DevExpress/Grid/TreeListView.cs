// Plain stand-in for the DevExpress tree list view: builds its nodes from the tree list's (or grid's)
// rows and their child lists (ChildNodesPath) or their key and parent fields, expands, collapses and checks them and asks the unbound
// column event for cell values; it raises the node filter event it is handed a node for; drawing
// (and so the totals row) does nothing.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Data;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public class TreeListView : TableView
    {
        private List<TreeListNode> nodes = new List<TreeListNode>();
        private IEnumerable builtFrom;

        internal TreeListControl Control { get; set; }

        /// <summary>
        /// The row property that holds a row's child rows.
        /// </summary>
        public string ChildNodesPath { get; set; }

        /// <summary>
        /// The row property of a row's key, which a child row holds in <see cref="ParentFieldName"/>.
        /// </summary>
        public string KeyFieldName { get; set; }

        public string ParentFieldName { get; set; }

        public bool ShowCheckboxes { get; set; }

        public bool AutoWidth { get; set; }

        public bool ShowIndicator { get; set; }

        public bool ShowColumnHeaders { get; set; }

        public bool AllowPerPixelScrolling { get; set; }

        public TreeListNode FocusedNode { get; set; }

        /// <summary>
        /// The root nodes of the tree list's rows.
        /// </summary>
        public List<TreeListNode> Nodes
        {
            get
            {
                if (!ReferenceEquals(this.builtFrom, this.Source))
                {
                    this.ResetNodes();
                }

                return this.nodes;
            }
        }

        public event TreeListUnboundColumnDataEventHandler CustomUnboundColumnData;

        public event TreeListNodeEventHandler NodeCheckStateChanged;

        public event TreeListCustomSummaryEventHandler CustomSummary;

        /// <summary>
        /// Raised for each node while the tree is filtered; a handler that sets Handled decides the node.
        /// </summary>
        public event TreeListNodeFilterEventHandler CustomNodeFilter;

        public void RaiseCustomNodeFilter(TreeListNodeFilterEventArgs e) => this.CustomNodeFilter?.Invoke(this, e);

        public void ExpandAllNodes() => this.AllNodes().ForEach(n => n.IsExpanded = true);

        public void CollapseAllNodes() => this.AllNodes().ForEach(n => n.IsExpanded = false);

        public void ExpandNode(int rowHandle) => this.SetExpanded(rowHandle, true);

        public void CollapseNode(int rowHandle) => this.SetExpanded(rowHandle, false);

        public void UncheckAllNodes() => this.AllNodes().ForEach(n => n.IsChecked = false);

        public TreeListNode GetNodeByRowHandle(int rowHandle) => this.AllNodes().FirstOrDefault(n => n.RowHandle == rowHandle);

        public TreeListViewHitInfo CalcHitInfo(Point point) => new TreeListViewHitInfo();

        /// <summary>
        /// The row under the element: the node of the row the element shows.
        /// </summary>
        public TreeListViewHitInfo CalcHitInfo(DependencyObject element)
        {
            var node = this.AllNodes().FirstOrDefault(n => Equals(n.Content, (element as FrameworkElement)?.DataContext));
            return new TreeListViewHitInfo { RowHandle = node?.RowHandle ?? -1, InRow = node != null, InRowCell = node != null };
        }

        /// <summary>
        /// The focused node.
        /// </summary>
        public List<TreeListNode> GetSelectedRows() => new[] { this.FocusedNode ?? this.GetNodeByRowHandle(this.FocusedRowHandle) }.Where(n => n != null).ToList();

        /// <summary>
        /// The value of a node's cell: the row's property, or what the unbound column event gives.
        /// </summary>
        public object GetNodeValue(TreeListNode node, ColumnBase column)
        {
            var property = node.Content?.GetType().GetProperty(column.FieldName);
            if (property != null && !(column is TreeListColumn treeListColumn && treeListColumn.UnboundType != UnboundColumnType.Bound))
            {
                return property.GetValue(node.Content);
            }

            var e = new TreeListUnboundColumnDataEventArgs(node, column, true);
            this.CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        /// <summary>
        /// Writes the columns' headers and every node's cells, one row a line, tab-separated (no
        /// spreadsheet format: the stand-in has no spreadsheet writer).
        /// </summary>
        public void ExportToXlsx(string filePath, XlsxExportOptions options)
        {
            var columns = this.Control.Columns.ToList();
            var lines = new[] { string.Join("\t", columns.Select(c => c.Header)) }
                .Concat(this.AllNodes().Select(n => string.Join("\t", columns.Select(c => this.GetNodeValue(n, c)))));
            File.WriteAllLines(filePath, lines);
        }

        internal List<TreeListNode> AllNodes()
        {
            var all = new List<TreeListNode>();
            var iterator = new TreeListNodeIterator(this.Nodes, false);
            while (iterator.MoveNext())
            {
                all.Add(iterator.Current);
            }

            return all;
        }

        internal void ResetNodes()
        {
            this.builtFrom = this.Source;
            int id = 0;
            var rows = this.builtFrom?.Cast<object>().ToList() ?? new List<object>();
            var keys = rows.Select(r => this.Field(r, this.KeyFieldName)).ToList();
            this.nodes = this.Build(this.KeyFieldName == null ? rows : rows.Where(r => !keys.Contains(this.Field(r, this.ParentFieldName))), null, ref id);
        }

        internal void RaiseNodeCheckStateChanged(TreeListNode node) => this.NodeCheckStateChanged?.Invoke(this, new TreeListNodeEventArgs(node));

        private List<TreeListNode> Build(IEnumerable rows, TreeListNode parent, ref int id)
        {
            var built = new List<TreeListNode>();
            foreach (object row in rows ?? Enumerable.Empty<object>())
            {
                var node = new TreeListNode { Content = row, ParentNode = parent, CheckStateChanged = this.RaiseNodeCheckStateChanged, Id = id++ };
                var children = this.ChildNodesPath != null ? row.GetType().GetProperty(this.ChildNodesPath)?.GetValue(row) as IEnumerable
                    : this.KeyFieldName == null ? null : this.builtFrom.Cast<object>().Where(r => Equals(this.Field(r, this.ParentFieldName), this.Field(row, this.KeyFieldName))).ToList();
                node.Nodes.AddRange(this.Build(children, node, ref id));
                built.Add(node);
            }

            return built;
        }

        /// <summary>
        /// The rows of the tree list, or of the grid that shows the view.
        /// </summary>
        private IEnumerable Source => this.Control?.ItemsSource ?? this.Owner?.ItemsSource;

        private object Field(object row, string name) => name == null ? null : row.GetType().GetProperty(name)?.GetValue(row);

        private void SetExpanded(int rowHandle, bool expanded)
        {
            var node = this.GetNodeByRowHandle(rowHandle);
            if (node != null)
            {
                node.IsExpanded = expanded;
            }
        }
    }
}
