// Stand-in for the DevExpress tree list summary item and its collection.
using System.Collections.ObjectModel;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public class TreeListSummaryItem
    {
        public string FieldName { get; set; }

        public string DisplayFormat { get; set; }

        public SummaryItemType SummaryType { get; set; }

        public object Tag { get; set; }
    }

    public class TreeListSummaryItemCollection : ObservableCollection<TreeListSummaryItem>
    {
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }
}
