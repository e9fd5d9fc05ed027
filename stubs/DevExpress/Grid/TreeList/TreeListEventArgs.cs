// Stand-in for the event arguments and hit information of the DevExpress tree list view.
using System;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public class TreeListNodeEventArgs : EventArgs
    {
        public TreeListNodeEventArgs(TreeListNode node)
        {
            this.Node = node;
        }

        public TreeListNode Node { get; }
    }

    /// <summary>
    /// A node is about to change; setting <see cref="Allow"/> to false stops it.
    /// </summary>
    public class TreeListNodeAllowEventArgs : TreeListNodeEventArgs
    {
        public TreeListNodeAllowEventArgs(TreeListNode node) : base(node)
        {
        }

        public bool Allow { get; set; } = true;
    }

    public class TreeListCustomSummaryEventArgs : EventArgs
    {
        public TreeListCustomSummaryEventArgs(TreeListSummaryItem summaryItem, CustomSummaryProcess summaryProcess, bool isTotalSummary)
        {
            this.SummaryItem = summaryItem;
            this.SummaryProcess = summaryProcess;
            this.IsTotalSummary = isTotalSummary;
        }

        public TreeListSummaryItem SummaryItem { get; }

        public CustomSummaryProcess SummaryProcess { get; }

        public bool IsTotalSummary { get; }

        public object TotalValue { get; set; }
    }

    /// <summary>
    /// The cell's text, by default its value as text; a handler may set another.
    /// </summary>
    public class TreeListCustomColumnDisplayTextEventArgs : EventArgs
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

    public class TreeListSelectionChangedEventArgs : EventArgs
    {
    }

    public delegate void TreeListSelectionChangedEventHandler(object sender, TreeListSelectionChangedEventArgs e);
}
