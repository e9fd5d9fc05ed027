// Stand-in for the DevExpress tree list (DevExpress.Xpf.Grid.TreeListControl): it builds the nodes
// of its view from the rows' key and parent fields, keeps the selection, the columns and the total
// summaries (computed by the view's CustomSummary handlers) and saves and restores its layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DevExpress.Xpf.Grid
{
    public class TreeListControl : DataControlBase
    {
        private readonly List<TreeListNode> selected = new List<TreeListNode>();
        private readonly Dictionary<TreeListSummaryItem, object> summaryValues = new Dictionary<TreeListSummaryItem, object>();
        private IEnumerable itemsSource;
        private TreeListView view;
        private int nodeIds;
        private int selectionLocks;

        public TreeListControl()
        {
            this.View = new TreeListView();
        }

        public TreeListView View
        {
            get => this.view;
            set
            {
                this.view = value;
                this.view.Owner = this;
                this.RefreshData();
            }
        }

        /// <summary>
        /// The rows; setting them builds the nodes.
        /// </summary>
        public new IEnumerable ItemsSource
        {
            get => this.itemsSource;
            set
            {
                this.itemsSource = value;
                base.ItemsSource = value;
                this.RefreshData();
            }
        }

        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();

        public TreeListSummaryItemCollection TotalSummary { get; } = new TreeListSummaryItemCollection();

        public MultiSelectMode SelectionMode { get; set; }

        public bool ShowLoadingPanel { get; set; }

        /// <summary>
        /// The rows of the selected nodes.
        /// </summary>
        public IList SelectedItems => this.selected.Select(n => n.Content).ToList();

        public event TreeListSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Builds the nodes anew from the rows: a row whose parent field names another row's key is
        /// that row's child, any other row is a root. A row that had a node keeps it (with its
        /// check and expand state).
        /// </summary>
        public void RefreshData()
        {
            if (this.view == null)
            {
                return;
            }

            var old = this.view.AllNodes().Where(n => n.Content != null).GroupBy(n => n.Content).ToDictionary(g => g.Key, g => g.First());
            var rows = this.itemsSource?.Cast<object>().ToList() ?? new List<object>();
            var nodes = rows.Select(row => old.TryGetValue(row, out var node) ? node : new TreeListNode(row) { Id = this.nodeIds++ }).ToList();
            var byKey = new Dictionary<object, TreeListNode>();
            foreach (var node in nodes)
            {
                node.Nodes.Clear();
                node.View = this.view;
                object key = Field(node.Content, this.view.KeyFieldName);
                if (key != null && !byKey.ContainsKey(key))
                {
                    byKey.Add(key, node);
                }
            }

            this.view.Nodes.Clear();
            foreach (var node in nodes)
            {
                object parentKey = Field(node.Content, this.view.ParentFieldName);
                if (parentKey != null && byKey.TryGetValue(parentKey, out var parent) && parent != node)
                {
                    parent.Nodes.Add(node);
                }
                else
                {
                    this.view.Nodes.Add(node);
                    node.ParentNode = null;
                }
            }

            this.selected.RemoveAll(n => !nodes.Contains(n));
        }

        public object GetRow(int rowHandle) => this.view.GetNodeByRowHandle(rowHandle)?.Content;

        public int FindRow(object row) => this.view.GetNodeByContent(row)?.RowHandle ?? InvalidRowHandle;

        /// <summary>
        /// The handle of the first shown row whose field holds the value; <see cref="DataControlBase.InvalidRowHandle"/> when none does.
        /// </summary>
        public int FindRowByValue(string fieldName, object value)
            => this.view.ShownNodes().FirstOrDefault(n => Equals(n.Content?.GetType().GetProperty(fieldName)?.GetValue(n.Content), value))?.RowHandle ?? InvalidRowHandle;

        /// <summary>
        /// The focused node's row.
        /// </summary>
        public object CurrentItem => this.view.FocusedNode?.Content;

        public int VisibleRowCount => this.view.ShownNodes().Count();

        /// <summary>
        /// Nothing is drawn: a row shows its values as they are.
        /// </summary>
        public void RefreshRow(int rowHandle)
        {
        }

        public void ClearColumnFilter(TreeListColumn column) => this.ClearColumnFilter(column.FieldName);

        #region Selection

        /// <summary>
        /// Selection changes until <see cref="EndSelection"/> are reported once, at its end.
        /// </summary>
        public void BeginSelection() => this.selectionLocks++;

        public void EndSelection()
        {
            this.selectionLocks = Math.Max(0, this.selectionLocks - 1);
            this.OnSelectionChanged();
        }

        public void SelectAll() => this.Select(() => this.selected.AddRange(this.view.ShownNodes().Except(this.selected).ToList()));

        public void UnselectAll() => this.Select(() => this.selected.Clear());

        public void SelectItem(TreeListNode node) => this.Select(() =>
        {
            if (node != null && !this.selected.Contains(node))
            {
                this.selected.Add(node);
            }
        });

        public void UnselectItem(TreeListNode node) => this.Select(() => this.selected.Remove(node));

        /// <summary>
        /// Selects the shown rows from the first handle to the last, both included.
        /// </summary>
        public void SelectRange(int startRowHandle, int endRowHandle)
            => this.Select(() => this.selected.AddRange(this.view.ShownNodes().Skip(startRowHandle).Take(endRowHandle - startRowHandle + 1).Except(this.selected).ToList()));

        public TreeListNode[] GetSelectedNodes() => this.selected.ToArray();

        public int[] GetSelectedRowHandles() => this.selected.Select(n => n.RowHandle).Where(h => h >= 0).ToArray();

        /// <summary>
        /// Copies the selected rows' shown texts, a line a row and a tab between columns.
        /// </summary>
        public void CopyToClipboard()
        {
            var columns = this.Columns.Shown().ToList();
            var lines = this.view.ShownNodes().Where(this.selected.Contains)
                .Select(node => string.Join("\t", columns.Select(c => this.view.GetDisplayText(node, c))));
            System.Windows.Clipboard.SetText(string.Join(Environment.NewLine, lines));
        }

        private void Select(Action change)
        {
            change();
            this.OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            if (this.selectionLocks == 0)
            {
                this.SelectionChanged?.Invoke(this, new TreeListSelectionChangedEventArgs());
            }
        }

        #endregion

        #region Summaries

        /// <summary>
        /// Computes the total summaries: a custom item takes the value its handlers give.
        /// </summary>
        public void UpdateTotalSummary()
        {
            this.summaryValues.Clear();
            foreach (var item in this.TotalSummary)
            {
                if (item.SummaryType == DevExpress.Data.SummaryItemType.Custom)
                {
                    var args = new TreeListCustomSummaryEventArgs(item, DevExpress.Data.CustomSummaryProcess.Calculate, true);
                    this.view.RaiseCustomSummary(args);
                    this.summaryValues[item] = args.TotalValue;
                }
            }
        }

        public object GetTotalSummaryValue(TreeListSummaryItem item) => this.summaryValues.TryGetValue(item, out object value) ? value : null;

        #endregion

        #region Layout

        /// <summary>
        /// Saves the columns' order and visibility and the view's options as XML.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            var layout = new XElement("XtraSerializer",
                new XElement("property", new XAttribute("name", "Columns"),
                    this.Columns.Select(c => new XElement("property", new XAttribute("name", c.FieldName ?? c.Name ?? string.Empty),
                        new XAttribute("Visible", c.Visible), new XAttribute("VisibleIndex", c.ActualVisibleIndex)))),
                new XElement("property", new XAttribute("name", "View"),
                    new XElement("property", new XAttribute("name", "ShowAutoFilterRow"), this.view.ShowAutoFilterRow)));
            layout.Save(stream);
        }

        public void RestoreLayoutFromStream(Stream stream)
        {
            var layout = XDocument.Load(stream);
            foreach (var saved in layout.Descendants("property").Where(p => p.Attribute("Visible") != null))
            {
                var column = this.Columns.FirstOrDefault(c => (c.FieldName ?? c.Name) == (string)saved.Attribute("name"));
                if (column != null)
                {
                    column.Visible = (bool)saved.Attribute("Visible");
                    column.VisibleIndex = (int)saved.Attribute("VisibleIndex");
                }
            }

            var showAutoFilterRow = layout.Descendants("property").FirstOrDefault(p => (string)p.Attribute("name") == "ShowAutoFilterRow");
            if (showAutoFilterRow != null && bool.TryParse(showAutoFilterRow.Value, out bool show))
            {
                this.view.ShowAutoFilterRow = show;
            }
        }

        #endregion

        private static object Field(object row, string fieldName)
            => string.IsNullOrEmpty(fieldName) ? null : row?.GetType().GetProperty(fieldName)?.GetValue(row);
    }
}
