// Stand-in for the DevExpress tree list column and its collection.
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public enum FilterPopupMode
    {
        Default,
        List,
        CheckedList,
        Disabled
    }

    public class TreeListColumn
    {
        public string Name { get; set; }

        public string FieldName { get; set; }

        public object Header { get; set; }

        public object HeaderCaption => this.Header;

        public UnboundColumnType UnboundType { get; set; }

        public FilterPopupMode FilterPopupMode { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// The column's wanted place; -1 keeps its place in the collection.
        /// </summary>
        public int VisibleIndex { get; set; } = -1;

        internal TreeListColumnCollection Owner { get; set; }

        /// <summary>
        /// The place among the shown columns; -1 for a hidden column.
        /// </summary>
        public int ActualVisibleIndex => this.Visible ? this.Owner?.Shown().ToList().IndexOf(this) ?? -1 : -1;
    }

    public class TreeListColumnCollection : ObservableCollection<TreeListColumn>
    {
        public TreeListColumn this[string name] => this.FirstOrDefault(c => c.Name == name || c.FieldName == name);

        protected override void InsertItem(int index, TreeListColumn item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
        }

        internal System.Collections.Generic.IEnumerable<TreeListColumn> Shown()
            => this.Where(c => c.Visible).Select((c, i) => (c, i)).OrderBy(p => p.c.VisibleIndex < 0 ? p.i : p.c.VisibleIndex).Select(p => p.c);
    }
}
