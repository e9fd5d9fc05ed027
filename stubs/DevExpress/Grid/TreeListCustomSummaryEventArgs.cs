// Plain stand-in for the DevExpress tree list custom summary event: one step of a summary's
// calculation, whose handler gives the total.
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public class TreeListCustomSummaryEventArgs
    {
        public TreeListCustomSummaryEventArgs(TreeListSummaryItem summaryItem, CustomSummaryProcess summaryProcess)
        {
            this.SummaryItem = summaryItem;
            this.SummaryProcess = summaryProcess;
        }

        public bool IsTotalSummary => true;

        public CustomSummaryProcess SummaryProcess { get; }

        public TreeListSummaryItem SummaryItem { get; }

        public object TotalValue { get; set; }
    }

    public delegate void TreeListCustomSummaryEventHandler(object sender, TreeListCustomSummaryEventArgs e);
}
