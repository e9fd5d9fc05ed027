// Stand-in for the host platform's window and card index events (Sage.PL.App.Interfaces.Events)
// and window enums.
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces.Events
{
    /// <summary>
    /// A filter was applied to the window with the unique id.
    /// </summary>
    public class UniqueFilterAppliedEvent<T> : IUniqueElement
    {
        public UniqueFilterAppliedEvent(IUniqueElement uniqueElement, string filter)
        {
            this.UniqueId = uniqueElement?.UniqueId;
            this.FilterString = filter;
        }

        public string UniqueId { get; set; }

        public string FilterString { get; }
    }

    /// <summary>
    /// A filter was applied to the card index of <typeparamref name="T"/>.
    /// </summary>
    public class FilterAppliedEvent<T>
    {
        public FilterAppliedEvent(string filterString)
        {
            this.FilterString = filterString;
        }

        public string FilterString { get; }
    }

    /// <summary>
    /// The column totals of the card index of <typeparamref name="T"/> changed.
    /// </summary>
    public class ColumnTotalSummaryChangedEvent<T>
    {
        public ColumnTotalSummaryChangedEvent(Dictionary<string, decimal> columnsSummary)
        {
            this.ColumnsSummary = columnsSummary;
        }

        public Dictionary<string, decimal> ColumnsSummary { get; }
    }

    /// <summary>
    /// The window with the name was loaded for the unique id.
    /// </summary>
    public class UniqueWindowLoadedEvent
    {
        public UniqueWindowLoadedEvent(IUniqueElement uniqueElement, string name)
        {
            this.UniqueId = uniqueElement?.UniqueId;
            this.Name = name;
        }

        public string UniqueId { get; }

        public string Name { get; }
    }
}

namespace Sage.PL.App.Interfaces.Enums
{
    public enum WindowLayoutType
    {
        LocationByX,
        DockableWindow,
        MessageBoxWindow,
        Standard,
        Modal,
        Optimal
    }

    public enum WindowType
    {
        Window,
        ValidationWindow
    }

    /// <summary>
    /// What is selected in a card index grid.
    /// </summary>
    public enum SelectionStatus
    {
        NoSelection,
        RowSelected,
        RowsSelected,
        AllSelected,
        ExceptSelected,
        ClearSelection,
        None = NoSelection
    }
}
