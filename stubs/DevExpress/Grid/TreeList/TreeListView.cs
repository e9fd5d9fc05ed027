// Stand-in for the DevExpress tree list view (DevExpress.Xpf.Grid.TreeListView): the nodes of its
// tree list, their check and expand state, the focused node and the events the code handles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public delegate void TreeListNodeEventHandler(object sender, TreeListNodeEventArgs e);

    public delegate void TreeListNodeAllowEventHandler(object sender, TreeListNodeAllowEventArgs e);

    public delegate void TreeListCustomSummaryEventHandler(object sender, TreeListCustomSummaryEventArgs e);

    public delegate void TreeListCustomColumnDisplayTextEventHandler(object sender, TreeListCustomColumnDisplayTextEventArgs e);

    public enum TreeListFilteringMode
    {
        Default,
        Nodes,
        ParentBranch,
        EntireBranch
    }

    /// <summary>
    /// The view of a tree list: its root nodes (built by the control from the rows' key and parent
    /// fields) and the shown rows, numbered by row handle in the order they are shown.
    /// </summary>
    public class TreeListView : Control, ITreeListNodeOwner
    {
        internal TreeListControl Owner { get; set; }

        public string KeyFieldName { get; set; }

        public string ParentFieldName { get; set; }

        public bool ShowCheckboxes { get; set; }

        public bool ShowTotalSummary { get; set; }

        public static readonly DependencyProperty ShowAutoFilterRowProperty = DependencyProperty.Register(nameof(ShowAutoFilterRow), typeof(bool), typeof(TreeListView));

        public bool ShowAutoFilterRow
        {
            get => (bool)this.GetValue(ShowAutoFilterRowProperty);
            set => this.SetValue(ShowAutoFilterRowProperty, value);
        }

        public TreeListFilteringMode FilteringMode { get; set; }

        public TreeListNodeCollection Nodes { get; } = new TreeListNodeCollection();

        public int FocusedRowHandle
        {
            get => this.FocusedNode?.RowHandle ?? DataControlBase.InvalidRowHandle;
            set => this.FocusedNode = this.GetNodeByRowHandle(value);
        }

        public TreeListNode FocusedNode { get; set; }

        #region Printing

        public bool PrintAutoWidth { get; set; }

        public bool PrintExpandButtons { get; set; }

        public bool PrintFixedTotalSummary { get; set; }

        public bool PrintTotalSummary { get; set; }

        public bool PrintRootIndent { get; set; }

        public Style PrintCellStyle { get; set; }

        /// <summary>
        /// Writes the shown rows, a line each with a tab between cells, after the options' handlers
        /// reformat each cell (a numeric cell with a custom format shows that format's text).
        /// </summary>
        public void ExportToXlsx(string path, XlsxExportOptionsEx options)
        {
            var columns = this.Owner.Columns.Shown().ToList();
            var lines = new List<string> { string.Join("\t", columns.Select(c => c.Header ?? c.FieldName)) };
            foreach (var node in this.ShownNodes())
            {
                lines.Add(string.Join("\t", columns.Select(column =>
                {
                    object value = node.Content?.GetType().GetProperty(column.FieldName ?? string.Empty)?.GetValue(node.Content);
                    var cell = new CustomizeCellEventArgsExtended(new ExportColumn(column, value), new TreeListNodeWrapper(node), value);
                    options.RaiseCustomizeCell(cell);
                    return cell.Formatting.FormatType == DevExpress.Utils.FormatType.Custom ? cell.Formatting.NumberFormat?.ToString() : cell.Value?.ToString();
                })));
            }

            File.WriteAllLines(path, lines);
        }

        private class ExportColumn : IColumn
        {
            public ExportColumn(TreeListColumn column, object value)
            {
                this.FieldName = column.FieldName;
                this.ColEditType = column.UnboundType == UnboundColumnType.Decimal || value is decimal ? ColumnEditTypes.Calc
                    : value is bool ? ColumnEditTypes.Boolean : ColumnEditTypes.Text;
            }

            public string FieldName { get; }

            public ColumnEditTypes ColEditType { get; }
        }

        #endregion

        public event TreeListNodeEventHandler NodeCheckStateChanged;

        public event TreeListNodeAllowEventHandler NodeExpanding;

        public event TreeListCustomSummaryEventHandler CustomSummary;

        public event TreeListCustomColumnDisplayTextEventHandler CustomColumnDisplayText;

        /// <summary>
        /// The shown nodes, in the order of their row handles.
        /// </summary>
        internal IEnumerable<TreeListNode> ShownNodes()
        {
            var iterator = new TreeListNodeIterator(this.Nodes, true);
            while (iterator.MoveNext())
            {
                if (iterator.Current.IsVisible)
                {
                    yield return iterator.Current;
                }
            }
        }

        internal IEnumerable<TreeListNode> AllNodes()
        {
            var iterator = new TreeListNodeIterator(this.Nodes, false);
            while (iterator.MoveNext())
            {
                yield return iterator.Current;
            }
        }

        public int GetRowHandle(TreeListNode node)
        {
            int handle = 0;
            foreach (var shown in this.ShownNodes())
            {
                if (shown == node)
                {
                    return handle;
                }

                handle++;
            }

            return DataControlBase.InvalidRowHandle;
        }

        public TreeListNode GetNodeByRowHandle(int rowHandle)
            => rowHandle < 0 ? null : this.ShownNodes().Skip(rowHandle).FirstOrDefault();

        public TreeListNode GetNodeByContent(object content)
            => this.AllNodes().FirstOrDefault(n => Equals(n.Content, content));

        /// <summary>
        /// Expands the node when the <see cref="NodeExpanding"/> handlers allow it.
        /// </summary>
        public void ExpandNode(int rowHandle)
        {
            var node = this.GetNodeByRowHandle(rowHandle);
            if (node == null || node.IsExpanded)
            {
                return;
            }

            var args = new TreeListNodeAllowEventArgs(node);
            this.NodeExpanding?.Invoke(this, args);
            node.IsExpanded = args.Allow;
        }

        public void CollapseAllNodes() => this.AllNodes().ToList().ForEach(n => n.IsExpanded = false);

        public void CheckAllNodes() => this.AllNodes().ToList().ForEach(n => n.IsChecked = true);

        public void UncheckAllNodes() => this.AllNodes().ToList().ForEach(n => n.IsChecked = false);

        /// <summary>
        /// Nothing is drawn: the element is in a row when its data context is a node's row.
        /// </summary>
        public TreeListViewHitInfo CalcHitInfo(DependencyObject element)
        {
            var node = (element as FrameworkElement)?.DataContext is object row ? this.GetNodeByContent(row) : null;
            return new TreeListViewHitInfo(node?.RowHandle ?? DataControlBase.InvalidRowHandle);
        }

        /// <summary>
        /// Nothing is drawn, so no point lies on a row.
        /// </summary>
        public TreeListViewHitInfo CalcHitInfo(Point point) => new TreeListViewHitInfo(DataControlBase.InvalidRowHandle);

        /// <summary>
        /// Nothing is drawn: no row needs scrolling to.
        /// </summary>
        public void ScrollIntoView(int rowHandle)
        {
        }

        /// <summary>
        /// There is no printer: nothing is printed.
        /// </summary>
        public void Print()
        {
        }

        public void RaiseNodeCheckStateChanged(TreeListNode node) => this.NodeCheckStateChanged?.Invoke(this, new TreeListNodeEventArgs(node));

        internal void RaiseCustomSummary(TreeListCustomSummaryEventArgs args) => this.CustomSummary?.Invoke(this, args);

        /// <summary>
        /// The text shown in the node's cell of the column.
        /// </summary>
        public string GetDisplayText(TreeListNode node, TreeListColumn column)
        {
            object value = node.Content?.GetType().GetProperty(column.FieldName ?? string.Empty)?.GetValue(node.Content);
            var args = new TreeListCustomColumnDisplayTextEventArgs(node, column, value);
            this.CustomColumnDisplayText?.Invoke(this, args);
            return args.DisplayText;
        }
    }
}
