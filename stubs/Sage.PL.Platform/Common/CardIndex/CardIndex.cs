// Stand-in for the host platform's card index contracts (Sage.PL.Common.Interfaces.CardIndex):
// plug-ins, the grid, its data source and the side-bar events. The source keeps the rows, filter
// and query parameters it is given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.App.Interfaces.Services;

namespace Sage.PL.Common.Interfaces.CardIndex
{
    public enum PluginPlacement
    {
        Top,
        Bottom,
        BottomRight,
        Left,
        SideBar
    }

    /// <summary>
    /// A side bar of a card index.
    /// </summary>
    public interface ICardIndexPlugin
    {
        EventPubSubManager SignalManager { get; set; }

        ICardIndexGrid SelectionViewModel { get; set; }

        PluginPlacement Placement { get; }

        Guid Guid { get; }

        decimal SortIndex { get; }

        string ActiveFilter { get; set; }

        string DragDropTag { get; set; }

        bool SetDefaultValue();

        void CardIndexFilterChanged();

        void SideBarSelected(ICardIndexPlugin other);
    }

    /// <summary>
    /// A side bar of the card index of <typeparamref name="T"/>.
    /// </summary>
    public interface ICardIndexPlugin<T> : ICardIndexPlugin
    {
    }

    /// <summary>
    /// The card index features the host switches on.
    /// </summary>
    public interface ICardIndexFeaturesSwitch
    {
    }

    public interface ISelectedRowsProvider
    {
        int SelectedRowsCount { get; }
    }

    /// <summary>
    /// The grid of a card index and its selection.
    /// </summary>
    public interface ICardIndexGrid : ISelectedRowsProvider
    {
        event EventHandler RowSelectionChanged;

        SelectionStatus SelectionStatus { get; }

        /// <summary>
        /// A subquery of the key column of the selected rows (or of all rows): "SELECT key FROM source(parameters) WHERE key IN (ids)".
        /// </summary>
        string PrepareSqlSubqueryWithParameters(bool selection, string keyColumnAlias, string inputParameters);

        void SetFocus();
    }

    /// <summary>
    /// The rows of a card index as the host reads them.
    /// </summary>
    public interface ICardIndexQueryableSource
    {
        DataTable GetDataTable(IEnumerable<string> columns, string where, IEnumerable<string> columnsToSort,
            IEnumerable<string> columnsSortedDescending, IEnumerable<SqlParameter> parameters);
    }

    /// <summary>
    /// In-memory source of a card index window: the rows it is loaded with and the filter it is given.
    /// </summary>
    public class CardIndexQueryableSource : ICardIndexQueryableSource, IUniqueElement
    {
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string FilterString { get; private set; }

        public IList Rows { get; set; } = new ArrayList();

        /// <summary>
        /// The parameters of the last read.
        /// </summary>
        public IEnumerable<SqlParameter> Parameters { get; private set; }

        /// <summary>
        /// Raised when the card index reloads with a new filter.
        /// </summary>
        public event EventHandler Reloaded;

        public void Reload(string filterString)
        {
            this.FilterString = filterString;
            this.Reloaded?.Invoke(this, EventArgs.Empty);
        }

        public DataTable GetDataTable(IEnumerable<string> columns, string where, IEnumerable<string> columnsToSort,
            IEnumerable<string> columnsSortedDescending, IEnumerable<SqlParameter> parameters)
        {
            this.Parameters = parameters?.ToList();
            var table = new DataTable();
            var names = columns.ToList();
            names.ForEach(name => table.Columns.Add(name, typeof(object)));
            IEnumerable<object> rows = this.Rows.Cast<object>();
            foreach (string column in columnsToSort ?? Enumerable.Empty<string>())
            {
                Func<object, object> key = row => row.GetType().GetProperty(column)?.GetValue(row);
                rows = columnsSortedDescending?.Contains(column) == true ? rows.OrderByDescending(key) : rows.OrderBy(key);
            }

            foreach (object row in rows)
            {
                table.Rows.Add(names.Select(name => row.GetType().GetProperty(name)?.GetValue(row) ?? DBNull.Value).ToArray());
            }

            return table;
        }
    }

    /// <summary>
    /// A side bar was selected.
    /// </summary>
    public class SideBarSelectedEvent
    {
        public SideBarSelectedEvent(ICardIndexPlugin plugin)
        {
            this.Plugin = plugin;
        }

        public ICardIndexPlugin Plugin { get; }
    }

    /// <summary>
    /// A side bar changed the filter of its card index.
    /// </summary>
    public class SideBarFilterChangedEvent
    {
        public SideBarFilterChangedEvent(ICardIndexPlugin plugin, string filterString)
        {
            this.Plugin = plugin;
            this.FilterString = filterString;
        }

        public ICardIndexPlugin Plugin { get; }

        public string FilterString { get; }
    }
}

namespace Sage.PL.Common.Application.ViewModels.CardIndex
{
    using Sage.PL.Common.Interfaces.CardIndex;
    using Sage.PL.Common.Wpf.ViewModel;

    /// <summary>
    /// View model of a card index: its source and the filter it reloads with.
    /// </summary>
    public class CardIndexViewModel : ViewModelBase
    {
        public ICardIndexQueryableSource Source { get; set; } = new CardIndexQueryableSource();

        /// <summary>
        /// The commands the host hands the card index (menu items and shortcuts).
        /// </summary>
        public IEnumerable<Sage.PL.App.Interfaces.Commands.ICommandPlugin> Commands { get; set; } = new List<Sage.PL.App.Interfaces.Commands.ICommandPlugin>();

        public string FilterString { get; private set; }

        /// <summary>
        /// Reloads the card index with the filter.
        /// </summary>
        public virtual void OnFilterStringChanged(string filterString)
        {
            this.FilterString = filterString;
            (this.Source as CardIndexQueryableSource)?.Reload(filterString);
        }
    }
}

namespace Sage.PL.Common.Application.ViewModels
{
    using System.Collections.Generic;
    using Prism.Events;
    using Sage.PL.App.Interfaces;
    using Sage.PL.Common.Interfaces;
    using Sage.PL.Common.Interfaces.CardIndex;
    using Sage.PL.Common.Interfaces.UserSettings;

    /// <summary>
    /// The layout manager bar of a card index: it keeps the grid layouts it is given by name.
    /// </summary>
    public class LayoutManagerViewModel
    {
        public LayoutManagerViewModel(ICommonLayoutSettingsService layoutSettingsService, IShowMessage showMessageService, IShellNavigator shellNavigator,
            IEventAggregator eventAggregator, ICardIndexFeaturesSwitch featuresSwitch, IUserSettingsService userSettingsService, IApplicationInfo applicationInfo)
        {
        }

        public bool IsFilterToggleSwitchVisible { get; set; }

        public Dictionary<string, string> GridLayouts { get; } = new Dictionary<string, string>();

        public virtual void AddGridLayout(string gridLayoutName, string gridLayout)
        {
            this.GridLayouts[gridLayoutName] = gridLayout;
        }
    }
}

namespace Sage.PL.Common.Business.Interfaces.CardIndex
{
    // The card index's business contracts; the records view model takes none of them.
    internal static class CardIndexContracts
    {
    }
}
