// Plain stand-in for the DevExpress tree list control: its rows (ItemsSource), view, columns,
// total summaries and the selected nodes; copying puts the selected rows' cells on the clipboard.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace DevExpress.Xpf.Grid
{
    public class TreeListControl : DataControlBase
    {
        private readonly Dictionary<TreeListSummaryItem, object> totals = new Dictionary<TreeListSummaryItem, object>();
        private TreeListView view;
        private int selectionLocks;

        public TreeListControl()
        {
            this.SelectedItems = new ObservableCollection<object>();
            this.Columns.CollectionChanged += (s, e) => this.Columns.ToList().ForEach(c => c.TreeOwner = this);
        }

        public MultiSelectMode SelectionMode { get; set; }

        /// <summary>
        /// Raised when the selection changes, once at the end of a selection batch.
        /// </summary>
        public new event TreeListSelectionChangedEventHandler SelectionChanged;

        public TreeListView View
        {
            get => this.view;
            set
            {
                this.view = value;
                this.view.Control = this;
            }
        }

        public ObservableCollection<TreeListColumn> Columns { get; } = new ObservableCollection<TreeListColumn>();

        public TreeListSummaryItemCollection TotalSummary { get; } = new TreeListSummaryItemCollection();

        public bool ShowLoadingPanel { get; set; }

        public void BeginSelection() => this.selectionLocks++;

        public void EndSelection()
        {
            this.selectionLocks = System.Math.Max(0, this.selectionLocks - 1);
            this.OnSelectionChanged();
        }

        /// <summary>
        /// Raises the tree's own <see cref="SelectionChanged"/>, unless a selection batch is open.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            if (this.selectionLocks == 0)
            {
                this.SelectionChanged?.Invoke(this, new TreeListSelectionChangedEventArgs());
            }
        }

        public object GetRow(int rowHandle) => this.View.GetNodeByRowHandle(rowHandle)?.Content;

        public int FindRow(object row) => this.View.GetNodeByContent(row)?.RowHandle ?? InvalidRowHandle;

        /// <summary>
        /// The handle of the first row whose field holds the value; <see cref="DataControlBase.InvalidRowHandle"/> when none does.
        /// </summary>
        public int FindRowByValue(string fieldName, object value)
            => this.View.AllNodes().FirstOrDefault(n => Equals(n.Content == null ? null : RowFields.Value(n.Content, fieldName), value))?.RowHandle ?? InvalidRowHandle;

        public int VisibleRowCount => this.View.AllNodes().Count(n => n.IsVisible);

        /// <summary>
        /// Nothing is drawn: a row shows its values as they are.
        /// </summary>
        public void RefreshRow(int rowHandle)
        {
        }

        public void ClearColumnFilter(TreeListColumn column) => this.ClearColumnFilter(column.FieldName);

        /// <summary>
        /// Computes the total summaries: a custom item takes the value the view's CustomSummary handlers give.
        /// </summary>
        public void UpdateTotalSummary()
        {
            this.totals.Clear();
            foreach (var item in this.TotalSummary.Where(i => i.SummaryType == DevExpress.Data.SummaryItemType.Custom))
            {
                var args = new TreeListCustomSummaryEventArgs(item, DevExpress.Data.CustomSummaryProcess.Calculate);
                this.View.RaiseCustomSummary(args);
                this.totals[item] = args.TotalValue;
            }
        }

        public object GetTotalSummaryValue(TreeListSummaryItem item) => this.totals.TryGetValue(item, out object value) ? value : null;

        /// <summary>
        /// Saves the columns' order and visibility and the view's options as XML.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            new XElement("XtraSerializer",
                new XElement("property", new XAttribute("name", "Columns"),
                    this.Columns.Select(c => new XElement("property", new XAttribute("name", c.FieldName ?? c.Name ?? string.Empty),
                        new XAttribute("Visible", c.Visible), new XAttribute("VisibleIndex", c.ActualVisibleIndex)))),
                new XElement("property", new XAttribute("name", "View"),
                    new XElement("property", new XAttribute("name", "ShowAutoFilterRow"), this.View.ShowAutoFilterRow))).Save(stream);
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

            var show = layout.Descendants("property").FirstOrDefault(p => (string)p.Attribute("name") == "ShowAutoFilterRow");
            if (show != null && bool.TryParse(show.Value, out bool value))
            {
                this.View.ShowAutoFilterRow = value;
            }
        }

        public void SelectItem(TreeListNode node)
        {
            if (!this.SelectedItems.Contains(node.Content))
            {
                this.SelectedItems.Add(node.Content);
            }
        }

        public void UnselectItem(TreeListNode node) => this.SelectedItems.Remove(node.Content);

        public void SelectAll() => this.View.AllNodes().ForEach(this.SelectItem);

        public void UnselectAll() => this.SelectedItems.Clear();

        public void SelectRange(int startRowHandle, int endRowHandle)
            => this.View.AllNodes().Where(n => n.RowHandle >= startRowHandle && n.RowHandle <= endRowHandle).ToList().ForEach(this.SelectItem);

        public int[] GetSelectedRowHandles() => this.GetSelectedNodes().Select(n => n.RowHandle).ToArray();

        /// <summary>
        /// The nodes of the selected rows, in the tree's order.
        /// </summary>
        public IEnumerable<TreeListNode> GetSelectedNodes() => this.View.AllNodes().Where(n => this.SelectedItems.Contains(n.Content)).ToList();

        /// <summary>
        /// The rows are built anew from the items source.
        /// </summary>
        public void RefreshData() => this.View?.ResetNodes();

        /// <summary>
        /// The selected rows' cells, tab-separated, a row a line.
        /// </summary>
        public void CopyToClipboard()
        {
            var rows = this.GetSelectedNodes().Select(n => string.Join("\t", this.Columns.Select(c => this.View.GetNodeValue(n, c))));
            Clipboard.SetText(string.Join("\r\n", rows));
        }
    }
}
