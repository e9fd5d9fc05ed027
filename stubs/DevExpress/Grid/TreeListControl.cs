// Plain stand-in for the DevExpress tree list control: its rows (ItemsSource), view, columns,
// total summaries and the selected nodes; copying puts the selected rows' cells on the clipboard.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class TreeListControl : DataControlBase
    {
        private readonly List<TreeListNode> selected = new List<TreeListNode>();
        private TreeListView view;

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

        public ObservableCollection<TreeListSummaryItem> TotalSummary { get; } = new ObservableCollection<TreeListSummaryItem>();

        public bool ShowLoadingPanel { get; set; }

        public IList<object> SelectedItems => this.selected.Select(n => n.Content).ToList();

        public void BeginSelection()
        {
        }

        public void EndSelection()
        {
        }

        public void SelectItem(TreeListNode node)
        {
            if (!this.selected.Contains(node))
            {
                this.selected.Add(node);
            }
        }

        public void UnselectItem(TreeListNode node) => this.selected.Remove(node);

        public void SelectAll()
        {
            this.selected.Clear();
            this.selected.AddRange(this.View.AllNodes());
        }

        public void UnselectAll() => this.selected.Clear();

        public void SelectRange(int startRowHandle, int endRowHandle)
            => this.View.AllNodes().Where(n => n.RowHandle >= startRowHandle && n.RowHandle <= endRowHandle).ToList().ForEach(this.SelectItem);

        public int[] GetSelectedRowHandles() => this.selected.Select(n => n.RowHandle).ToArray();

        public IEnumerable<TreeListNode> GetSelectedNodes() => this.selected.ToList();

        /// <summary>
        /// The rows are built anew from the items source.
        /// </summary>
        public void RefreshData() => this.View?.ResetNodes();

        /// <summary>
        /// The selected rows' cells, tab-separated, a row a line.
        /// </summary>
        public void CopyToClipboard()
        {
            var rows = this.selected.OrderBy(n => n.RowHandle).Select(n => string.Join("\t", this.Columns.Select(c => this.View.GetNodeValue(n, c))));
            Clipboard.SetText(string.Join("\r\n", rows));
        }
    }
}
