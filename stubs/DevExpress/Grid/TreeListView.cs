// Plain stand-in for the DevExpress tree list view: builds its nodes from the tree list's (or grid's)
// rows and their child lists (ChildNodesPath, in the ChildNodesSelector mode) or their key and parent fields, expands, collapses and checks them and asks the unbound
// column event for cell values (a plain field expression, "[Field]", it reads itself); drawing
// (and so the totals row) does nothing.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Data;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public delegate void TreeListNodeAllowEventHandler(object sender, TreeListNodeAllowEventArgs e);

    public delegate void TreeListCustomColumnDisplayTextEventHandler(object sender, TreeListCustomColumnDisplayTextEventArgs e);

    public delegate void TreeListSelectionChangedEventHandler(object sender, TreeListSelectionChangedEventArgs e);

    /// <summary>
    /// How the tree finds a row's children: by key and parent fields, or by the child list each row holds.
    /// </summary>
    public enum TreeDerivationMode
    {
        Selfreference,
        ChildNodesSelector
    }

    public enum TreeListFilteringMode
    {
        Default,
        Nodes
    }

    /// <summary>
    /// A node is about to expand; setting <see cref="Allow"/> to false stops it.
    /// </summary>
    public class TreeListNodeAllowEventArgs : TreeListNodeEventArgs
    {
        public TreeListNodeAllowEventArgs(TreeListNode node) : base(node)
        {
        }

        public bool Allow { get; set; } = true;
    }

    /// <summary>
    /// The text of a cell, by default its value's; a handler may set another.
    /// </summary>
    public class TreeListCustomColumnDisplayTextEventArgs
    {
        public TreeListCustomColumnDisplayTextEventArgs(TreeListNode node, TreeListColumn column, object value)
        {
            this.Node = node;
            this.Column = column;
            this.Value = value;
            this.DisplayText = value?.ToString() ?? string.Empty;
        }

        public TreeListNode Node { get; }

        public TreeListColumn Column { get; }

        public object Value { get; }

        public string DisplayText { get; set; }
    }

    public class TreeListSelectionChangedEventArgs
    {
    }

    public class TreeListView : TableView
    {
        public static new readonly DependencyProperty ShowAutoFilterRowProperty = DependencyProperty.Register(nameof(ShowAutoFilterRow), typeof(bool), typeof(TreeListView));

        public static readonly DependencyProperty RowIndentProperty = DependencyProperty.Register(nameof(RowIndent), typeof(int), typeof(TreeListView));

        private TreeListNodeCollection nodes = new TreeListNodeCollection();
        private IEnumerable builtFrom;

        internal TreeListControl Control { get; set; }

        /// <summary>
        /// The row property that holds a row's child rows.
        /// </summary>
        public string ChildNodesPath { get; set; }

        /// <summary>
        /// ChildNodesSelector: a row's children are the list in <see cref="ChildNodesPath"/>.
        /// </summary>
        public TreeDerivationMode TreeDerivationMode { get; set; }

        public bool ShowCheckboxes { get; set; }

        /// <summary>
        /// The row property that a node's check box shows and sets; the stand-in only keeps the name.
        /// </summary>
        public string CheckBoxFieldName { get; set; }

        /// <summary>
        /// Checking a node checks its child nodes, and a parent shows whether all, some or none of them are checked;
        /// the stand-in only keeps the flag.
        /// </summary>
        public bool AllowRecursiveNodeChecking { get; set; }

        public bool ShowColumnHeaders { get; set; }

        public TreeListNode FocusedNode { get; set; }

        /// <summary>
        /// The row property of a row's key, which a child row holds in <see cref="ParentFieldName"/>.
        /// </summary>
        public string KeyFieldName { get; set; }

        public string ParentFieldName { get; set; }

        public TreeListFilteringMode FilteringMode { get; set; }

        public new bool ShowAutoFilterRow
        {
            get => (bool)this.GetValue(ShowAutoFilterRowProperty);
            set => this.SetValue(ShowAutoFilterRowProperty, value);
        }

        /// <summary>
        /// The indent of a child row under its parent.
        /// </summary>
        public int RowIndent
        {
            get => (int)this.GetValue(RowIndentProperty);
            set => this.SetValue(RowIndentProperty, value);
        }

        public bool PrintExpandButtons { get; set; }

        public bool PrintFixedTotalSummary { get; set; }

        public bool PrintTotalSummary { get; set; }

        public bool PrintRootIndent { get; set; }

        public event TreeListNodeAllowEventHandler NodeExpanding;

        public event TreeListCustomColumnDisplayTextEventHandler CustomColumnDisplayText;

        /// <summary>
        /// The root nodes of the tree list's rows.
        /// </summary>
        public TreeListNodeCollection Nodes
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

        public void ExpandAllNodes() => this.AllNodes().ForEach(n => n.IsExpanded = true);

        public void CollapseAllNodes() => this.AllNodes().ForEach(n => n.IsExpanded = false);

        public void ExpandNode(int rowHandle) => this.SetExpanded(rowHandle, true);

        public void CollapseNode(int rowHandle) => this.SetExpanded(rowHandle, false);

        public void UncheckAllNodes() => this.AllNodes().ForEach(n => n.IsChecked = false);

        public TreeListNode GetNodeByRowHandle(int rowHandle) => this.AllNodes().FirstOrDefault(n => n.RowHandle == rowHandle);

        public TreeListViewHitInfo CalcHitInfo(Point point) => new TreeListViewHitInfo();

        /// <summary>
        /// Nothing is drawn: no row needs scrolling to.
        /// </summary>
        public void ScrollIntoView(int rowHandle)
        {
        }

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

        public TreeListNode GetNodeByContent(object content) => this.AllNodes().FirstOrDefault(n => Equals(n.Content, content));

        public void CheckAllNodes() => this.AllNodes().ForEach(n => n.IsChecked = true);

        internal void RaiseCustomSummary(TreeListCustomSummaryEventArgs e) => this.CustomSummary?.Invoke(this, e);

        /// <summary>
        /// The text of a node's cell, as the CustomColumnDisplayText handlers give it.
        /// </summary>
        public string GetDisplayText(TreeListNode node, TreeListColumn column)
        {
            var e = new TreeListCustomColumnDisplayTextEventArgs(node, column, this.GetNodeValue(node, column));
            this.CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        /// <summary>
        /// Writes the shown columns' headers and the shown nodes' cells, a row a line, tab-separated,
        /// after the options' handlers reformat each cell (a custom format gives the cell's text).
        /// </summary>
        public void ExportToXlsx(string filePath, XlsxExportOptionsEx options)
        {
            var columns = TreeListColumn.Shown(this.Control);
            var lines = new List<string> { string.Join("\t", columns.Select(c => c.Header ?? c.FieldName)) };
            var iterator = new TreeListNodeIterator(this.Nodes, true);
            while (iterator.MoveNext())
            {
                var node = iterator.Current;
                lines.Add(string.Join("\t", columns.Select(column =>
                {
                    object value = this.GetNodeValue(node, column);
                    var cell = new CustomizeCellEventArgsExtended(new ExportColumn(column, value), new TreeListNodeWrapper(node), value);
                    options.RaiseCustomizeCell(cell);
                    return cell.Formatting.FormatType == DevExpress.Utils.FormatType.Custom ? cell.Formatting.NumberFormat?.ToString() : cell.Value?.ToString();
                })));
            }

            File.WriteAllLines(filePath, lines);
        }

        private class ExportColumn : IColumn
        {
            public ExportColumn(TreeListColumn column, object value)
            {
                this.ColEditType = column.UnboundType == UnboundColumnType.Decimal || value is decimal ? ColumnEditTypes.Calc
                    : value is bool ? ColumnEditTypes.Boolean : ColumnEditTypes.Text;
            }

            public ColumnEditTypes ColEditType { get; }
        }

        /// <summary>
        /// The value of a node's cell: the row's property, the row field an unbound column's plain
        /// field expression names, or what the unbound column event gives.
        /// </summary>
        public object GetNodeValue(TreeListNode node, ColumnBase column)
        {
            var property = node.Content == null ? null : RowFields.Property(node.Content, column.FieldName);
            if (property != null && !(column is TreeListColumn treeListColumn && treeListColumn.UnboundType != UnboundColumnType.Bound))
            {
                return property.GetValue(node.Content);
            }

            string field = RowFields.FieldOf((column as TreeListColumn)?.UnboundExpression);
            if (field != null && node.Content != null)
            {
                return RowFields.Value(node.Content, field);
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
            var old = this.nodes;
            this.builtFrom = this.Source;
            int id = 0;
            var rows = this.builtFrom?.Cast<object>().ToList() ?? new List<object>();
            var keys = rows.Select(r => RowFields.Value(r, this.KeyFieldName)).ToList();
            this.nodes = new TreeListNodeCollection();
            this.nodes.AddRange(this.Build(this.KeyFieldName == null ? rows : rows.Where(r => !keys.Contains(RowFields.Value(r, this.ParentFieldName))), null, ref id));
            if (this.KeyFieldName != null)
            {
                this.KeepStates(old);
            }
        }

        /// <summary>
        /// A row that had a node keeps its check and expand state.
        /// </summary>
        private void KeepStates(TreeListNodeCollection old)
        {
            var states = new Dictionary<object, TreeListNode>();
            var previous = new TreeListNodeIterator(old, false);
            while (previous.MoveNext())
            {
                if (previous.Current.Content != null && !states.ContainsKey(previous.Current.Content))
                {
                    states.Add(previous.Current.Content, previous.Current);
                }
            }

            foreach (var node in this.AllNodes())
            {
                if (node.Content != null && states.TryGetValue(node.Content, out var state))
                {
                    node.IsExpanded = state.IsExpanded;
                    node.IsChecked = state.IsChecked;
                    node.IsExpandButtonVisible = state.IsExpandButtonVisible;
                }
            }
        }

        internal void RaiseNodeCheckStateChanged(TreeListNode node) => this.NodeCheckStateChanged?.Invoke(this, new TreeListNodeEventArgs(node));

        private List<TreeListNode> Build(IEnumerable rows, TreeListNode parent, ref int id)
        {
            var built = new List<TreeListNode>();
            foreach (object row in rows ?? Enumerable.Empty<object>())
            {
                var node = new TreeListNode { Content = row, ParentNode = parent, CheckStateChanged = this.RaiseNodeCheckStateChanged, Id = id++ };
                var children = this.TreeDerivationMode == TreeDerivationMode.ChildNodesSelector ? RowFields.Value(row, this.ChildNodesPath) as IEnumerable
                    : this.KeyFieldName == null ? null : this.builtFrom.Cast<object>().Where(r => Equals(RowFields.Value(r, this.ParentFieldName), RowFields.Value(row, this.KeyFieldName))).ToList();
                node.Nodes.AddRange(this.Build(children, node, ref id));
                built.Add(node);
            }

            return built;
        }

        /// <summary>
        /// The rows of the tree list, or of the grid that shows the view.
        /// </summary>
        private IEnumerable Source => this.Control?.ItemsSource ?? this.Owner?.ItemsSource;

        /// <summary>
        /// Expanding asks the NodeExpanding handlers first; a handler may refuse it.
        /// </summary>
        private void SetExpanded(int rowHandle, bool expanded)
        {
            var node = this.GetNodeByRowHandle(rowHandle);
            if (node != null && expanded && !node.IsExpanded)
            {
                var e = new TreeListNodeAllowEventArgs(node);
                this.NodeExpanding?.Invoke(this, e);
                expanded = e.Allow;
            }

            if (node != null)
            {
                node.IsExpanded = expanded;
            }
        }
    }
}
