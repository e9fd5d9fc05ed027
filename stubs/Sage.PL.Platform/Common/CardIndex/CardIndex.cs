// Stand-in for the host platform's card index contracts (Sage.PL.Common.Interfaces.CardIndex):
// plug-ins, the grid, its data source and the side-bar events. The source reads its query's rows
// for the last parameters it was given on each reload and keeps those its filter admits.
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

    public class CardIndexFeaturesSwitch : ICardIndexFeaturesSwitch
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

        /// <summary>
        /// A subquery of the key column of the selected rows (or of all rows) of the grid's source.
        /// </summary>
        string PrepareSqlSubquery(bool selection, string keyColumnAlias);

        void ClearSelection();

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
    /// In-memory source of a card index window: on each reload it reads its query's rows for the last
    /// parameters it was given and keeps those that its filter admits, as the host's SQL WHERE does.
    /// </summary>
    public class CardIndexQueryableSource : ICardIndexQueryableSource, IUniqueElement
    {
        private IDictionary<string, object> queryParameters = new Dictionary<string, object>();

        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string FilterString { get; private set; }

        /// <summary>
        /// The rows the card index shows: those of the query that the filter admits (without a query, the rows it is given).
        /// </summary>
        public IList Rows { get; set; } = new List<object>();

        /// <summary>
        /// The parameters of the last read.
        /// </summary>
        public IEnumerable<SqlParameter> Parameters { get; private set; }

        /// <summary>
        /// Raised when the card index reloads.
        /// </summary>
        public event EventHandler Reloaded;

        /// <summary>
        /// Reloads the card index with the filter.
        /// </summary>
        public void Reload(string filterString)
        {
            this.FilterString = filterString;
            this.Read();
        }

        /// <summary>
        /// The card index's query: its rows for the parameters (the FK module's function of the card index).
        /// </summary>
        public Func<IDictionary<string, object>, IList> Query { get; set; }

        /// <summary>
        /// Keeps the parameters of the query and reloads the card index.
        /// </summary>
        public void SetParams(IDictionary<string, object> parameters)
        {
            this.queryParameters = parameters ?? new Dictionary<string, object>();
            this.Read();
        }

        public DataTable GetDataTable(IEnumerable<string> columns, string where, IEnumerable<string> columnsToSort,
            IEnumerable<string> columnsSortedDescending, IEnumerable<SqlParameter> parameters)
        {
            this.Parameters = parameters?.ToList();
            var table = new DataTable();
            var names = columns.ToList();
            names.ForEach(name => table.Columns.Add(name, typeof(object)));
            IEnumerable<object> rows = Admitted(this.Rows, where).Cast<object>();
            foreach (string column in columnsToSort ?? Enumerable.Empty<string>())
            {
                Func<object, object> key = row => row.GetType().GetProperty(column)?.GetValue(row);
                bool descending = columnsSortedDescending?.Contains(column) == true;
                rows = rows is IOrderedEnumerable<object> sorted ? (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key))
                    : descending ? rows.OrderByDescending(key) : rows.OrderBy(key);
            }

            foreach (object row in rows)
            {
                table.Rows.Add(names.Select(name => row.GetType().GetProperty(name)?.GetValue(row) ?? DBNull.Value).ToArray());
            }

            return table;
        }

        /// <summary>
        /// The rows that the filter admits, evaluated over their public properties as System.Data's
        /// <see cref="DataView.RowFilter"/> reads a WHERE; an empty filter admits all.
        /// </summary>
        private static IList Admitted(IList rows, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter) || rows.Count == 0)
            {
                return rows;
            }

            var properties = rows[0].GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
            var table = new DataTable();
            foreach (var property in properties)
            {
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                table.Columns.Add(property.Name, type.IsEnum ? Enum.GetUnderlyingType(type) : type);
            }

            var rowsOfTable = new Dictionary<DataRow, object>();
            foreach (object row in rows)
            {
                var values = properties.Select((p, i) => p.GetValue(row) is object value
                    ? (value is Enum ? Convert.ChangeType(value, table.Columns[i].DataType) : value) : DBNull.Value);
                rowsOfTable.Add(table.Rows.Add(values.ToArray()), row);
            }

            return new DataView(table) { RowFilter = filter }.Cast<DataRowView>().Select(view => rowsOfTable[view.Row]).ToList();
        }

        /// <summary>
        /// Reads the query's rows for the last parameters, keeps those the filter admits and tells the card index.
        /// </summary>
        private void Read()
        {
            if (this.Query != null)
            {
                this.Rows = Admitted(this.Query(this.queryParameters) ?? new List<object>(), this.FilterString);
            }

            this.Reloaded?.Invoke(this, EventArgs.Empty);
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
        public SideBarFilterChangedEvent(ICardIndexPlugin plugin, string text)
        {
            this.Plugin = plugin;
            this.Text = text;
        }

        public ICardIndexPlugin Plugin { get; }

        /// <summary>
        /// The side bar's filter; a subscriber may replace it for the subscribers after it.
        /// </summary>
        public string Text { get; set; }
    }
}

namespace Sage.PL.Common.Application.ViewModels.CardIndex
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Sage.PL.Common.Interfaces.CardIndex;
    using Sage.PL.Common.Wpf.ViewModel;

    /// <summary>
    /// View model of a card index: its source, which keeps the filter it reloads with.
    /// </summary>
    public class CardIndexViewModel : ViewModelBase
    {
        public ICardIndexQueryableSource Source { get; set; } = new CardIndexQueryableSource();

        /// <summary>
        /// The card index's grid, handed by the card index control.
        /// </summary>
        public ICardIndexGrid SelectionViewModel { get; set; }

        /// <summary>
        /// The data of the card index changed: it reloads with its source's filter.
        /// </summary>
        public void OnQueryableDataChanged(bool localChange)
        {
            var source = this.Source as CardIndexQueryableSource;
            source?.Reload(source.FilterString);
        }

        /// <summary>
        /// The card index's top plug-in, which the host's card index creates from those registered for its row type.
        /// </summary>
        public ICardIndexPlugin TopPlugin { get; set; }

        /// <summary>
        /// The card index's commands and its context menu, handed in by the host.
        /// </summary>
        public IEnumerable<Sage.PL.App.Interfaces.Commands.ICommandPlugin> Commands { get; set; } = new List<Sage.PL.App.Interfaces.Commands.ICommandPlugin>();

        public IEnumerable<CardIndexMenuOperation> ContextMenuItems { get; set; }

        /// <summary>
        /// The rows the card index shows.
        /// </summary>
        public IQueryable Queryable => ((this.Source as CardIndexQueryableSource)?.Rows ?? new List<object>()).AsQueryable();

        /// <summary>
        /// Hands the card index's query its parameters and reloads it.
        /// </summary>
        public virtual void SetParams(Dictionary<string, object> parameters)
        {
            (this.Source as CardIndexQueryableSource)?.SetParams(parameters);
        }

        /// <summary>
        /// Reloads the card index with the filter.
        /// </summary>
        public virtual void OnFilterStringChanged(string filterString)
        {
            (this.Source as CardIndexQueryableSource)?.Reload(filterString);
        }
    }
}

namespace Sage.PL.Common.Application.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Prism.Events;
    using Sage.PL.App.Interfaces;
    using Sage.PL.Common.Interfaces;
    using Sage.PL.Common.Interfaces.CardIndex;
    using Sage.PL.Common.Interfaces.UserSettings;

    /// <summary>
    /// The layout manager bar of a card index: it keeps the grid layouts it is given by name,
    /// restores the chosen one through the grid's callback and saves the grid's layout on closing.
    /// </summary>
    public class LayoutManagerViewModel
    {
        private string selectedGridLayout;

        public LayoutManagerViewModel(ICommonLayoutSettingsService layoutSettingsService, IShowMessage showMessageService, IShellNavigator shellNavigator,
            IEventAggregator eventAggregator, ICardIndexFeaturesSwitch featuresSwitch, IUserSettingsService userSettingsService, IApplicationInfo applicationInfo)
        {
        }

        public bool IsFilterToggleSwitchVisible { get; set; }

        public GridLayoutCollection GridLayouts { get; } = new GridLayoutCollection();

        /// <summary>
        /// The grid's layout as last restored, to compare with the current one.
        /// </summary>
        public string RestoredLayout { get; set; }

        public Func<string> GetCurrentGridLayout { get; set; }

        public Func<bool> DoesLayoutsAreEqual { get; set; }

        public Action<string> RestoreGridLayout { get; set; }

        /// <summary>
        /// The chosen layout's name; choosing one restores it on the grid.
        /// </summary>
        public string SelectedGridLayout
        {
            get => this.selectedGridLayout;
            set
            {
                this.selectedGridLayout = value;
                string layout = this.GridLayouts[value];
                if (layout != null)
                {
                    this.RestoreGridLayout?.Invoke(layout);
                }
            }
        }

        public void InitializeGridControlLayouts(string layoutTypeName)
        {
            if (this.GridLayouts.Count > 0)
            {
                this.SelectedGridLayout = this.GridLayouts[0].SettingName;
            }
        }

        public virtual void AddGridLayout(string gridLayoutName, string gridLayout)
        {
            this.GridLayouts.Set(gridLayoutName, gridLayout);
        }

        /// <summary>
        /// Asks the user to save the layout: the host's dialog is accepted.
        /// </summary>
        public void AddGridLayoutQuestion(Sage.PL.Common.Controls.Views.SaveGridLayoutSimpleView dialog) => dialog.Accept();

        /// <summary>
        /// Removes the chosen layout; the first one left is chosen.
        /// </summary>
        public void RemoveGridLayoutRequest()
        {
            this.GridLayouts.Remove(this.GridLayouts.FirstOrDefault(l => l.SettingName == this.selectedGridLayout));
            this.selectedGridLayout = null;
            if (this.GridLayouts.Count > 0)
            {
                this.SelectedGridLayout = this.GridLayouts[0].SettingName;
            }
        }

        /// <summary>
        /// The grid's layout changed: it is kept under the chosen name.
        /// </summary>
        public void UpdateLayoutOnClosing()
        {
            string layout = this.GetCurrentGridLayout?.Invoke();
            if (layout != null)
            {
                this.AddGridLayout(this.selectedGridLayout ?? string.Empty, layout);
            }
        }
    }

    /// <summary>
    /// A grid layout kept under its name.
    /// </summary>
    public class GridLayoutSetting
    {
        public string SettingName { get; set; }

        public string Layout { get; set; }
    }

    /// <summary>
    /// The grid layouts; the indexer gives a layout by its name (<c>null</c> when there is none).
    /// </summary>
    public class GridLayoutCollection : System.Collections.ObjectModel.ObservableCollection<GridLayoutSetting>
    {
        public string this[string settingName] => this.FirstOrDefault(l => l.SettingName == settingName)?.Layout;

        public void Set(string settingName, string layout)
        {
            var setting = this.FirstOrDefault(l => l.SettingName == settingName);
            if (setting == null)
            {
                this.Add(new GridLayoutSetting { SettingName = settingName, Layout = layout });
            }
            else
            {
                setting.Layout = layout;
            }
        }
    }

    /// <summary>
    /// The "save layout" dialog's data: the name chosen and the names taken.
    /// </summary>
    public class SaveGridLayoutSimpleViewModel
    {
        public string GridLayoutName { get; set; }

        public List<string> LayoutNames { get; set; } = new List<string>();

        public void ModelInitialize()
        {
            this.GridLayoutName = null;
            this.LayoutNames = new List<string>();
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
