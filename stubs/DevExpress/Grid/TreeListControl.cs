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
        private TreeListView view;

        public TreeListControl()
        {
            this.SelectedItems = new ObservableCollection<object>();
        }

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

        public void BeginSelection()
        {
        }

        public void EndSelection()
        {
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
