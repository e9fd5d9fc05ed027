// Plain stand-in for the host's card index grid (Sage.PL.Common.Controls): the DevExpress grid
// stand-in over a card index source, with a selection of rows by their ids.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Data.Async.Helpers;
using DevExpress.Xpf.Grid;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Interfaces.CardIndex;

namespace Sage.PL.Common.Controls
{
    public class BaseGridControl : GridControl, ICardIndexGrid, IUniqueElement, ICurrentRowProvider, ICardIndexLinkInfo
    {
        public ICardIndexQueryableSource QueryableSource { get; set; }

        public string UniqueId { get; set; }

        /// <summary>
        /// The selected rows.
        /// </summary>
        public List<object> SelectedItems { get; } = new List<object>();

        public int SelectedRowsCount => this.SelectedItems.Count;

        public SelectionStatus SelectionStatus => this.SelectedRowsCount == 0 ? SelectionStatus.NoSelection
            : this.SelectedRowsCount == 1 ? SelectionStatus.RowSelected
            : this.SelectedRowsCount == this.VisibleRowCount ? SelectionStatus.AllSelected : SelectionStatus.RowsSelected;

        public event EventHandler RowSelectionChanged;

        public string PrepareSqlSubqueryWithParameters(bool selection, string keyColumnAlias, string inputParameters)
        {
            IEnumerable<object> rows = selection ? this.SelectedItems : this.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
            string ids = string.Join(",", rows.Select(row => row.GetType().GetProperty(keyColumnAlias)?.GetValue(row)));
            return $"SELECT {keyColumnAlias} FROM CardIndexSource({inputParameters}) WHERE {keyColumnAlias} IN ({ids})";
        }

        public string PrepareSqlSubquery(bool selection, string keyColumnAlias) => this.PrepareSqlSubqueryWithParameters(selection, keyColumnAlias, string.Empty);

        public void ClearSelection()
        {
            this.SelectedItems.Clear();
            this.RaiseRowSelectionChanged();
        }

        /// <summary>
        /// The focused row, as the grid's asynchronous source hands it.
        /// </summary>
        public object CurrentRow => this.GetFocusedRow() is object row
            ? new ReadonlyThreadSafeProxyForObjectFromAnotherThread(row) : null;

        /// <summary>
        /// The id of the focused row; 0 without one.
        /// </summary>
        public int CurrentRowId => Convert.ToInt32(this.GetCellValue(this.View.FocusedRowHandle, "Id") ?? 0);

        /// <summary>
        /// No window opens this card index to link a row, so a row meets no criteria but its own.
        /// </summary>
        public string GetLinkFilterCriteria() => null;

        public void SetFocus() => this.Focus();

        public void RaiseRowSelectionChanged() => this.RowSelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public class CardIndexGridControl : BaseGridControl
    {
        public CardIndexGridControl()
        {
            this.SelectionStrategy = new CardIndexSelectionStrategy(this);
            this.View = new CardIndexTableView();
        }

        public CardIndexSelectionStrategy SelectionStrategy { get; }

        /// <summary>
        /// Raised after the rows of the source were loaded.
        /// </summary>
        public event Action AfterCollectionLoaded;

        /// <summary>
        /// Raised when the rows were loaded.
        /// </summary>
        public event RoutedEventHandler AsyncOperationCompleted;

        public void LoadCollection(IEnumerable<object> rows)
        {
            this.ItemsSource = rows.ToList();
            this.AfterCollectionLoaded?.Invoke();
            this.AsyncOperationCompleted?.Invoke(this, new RoutedEventArgs());
        }

        public int SelectedItemsCount { get; set; }

        public event GridSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The handles (indexes among the rows) of the selected rows.
        /// </summary>
        public int[] GetSelectedRowHandles()
        {
            var rows = this.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            return this.SelectedItems.Select(row => rows.IndexOf(row)).Where(handle => handle >= 0).ToArray();
        }

        /// <summary>
        /// The row of the handle, as the asynchronous source hands it from its thread.
        /// </summary>
        public new object GetRow(int rowHandle)
            => base.GetRow(rowHandle) is object row ? new ReadonlyThreadSafeProxyForObjectFromAnotherThread(row) : null;

        public Task<object> GetRowAsync(int rowHandle) => Task.FromResult(this.GetRow(rowHandle));

        public void SelectAll() => this.Select(this.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>());

        public void UnselectAll() => this.Select(Enumerable.Empty<object>());

        private void Select(IEnumerable<object> rows)
        {
            this.SelectedItems.Clear();
            this.SelectedItems.AddRange(rows);
            this.SelectedItemsCount = this.SelectedItems.Count;
            this.SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
        }
    }

    /// <summary>
    /// Selects rows of a card index grid.
    /// </summary>
    public class CardIndexSelectionStrategy
    {
        private readonly BaseGridControl grid;
        private List<object> kept = new List<object>();

        public CardIndexSelectionStrategy(BaseGridControl grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// Toggles the row with the handle (its index among the rows) in the selection.
        /// </summary>
        public void SelectRow(int rowHandle)
        {
            object row = this.grid.ItemsSource?.Cast<object>().ElementAtOrDefault(rowHandle);
            if (row != null && !this.grid.SelectedItems.Remove(row))
            {
                this.grid.SelectedItems.Add(row);
            }

            this.kept = this.grid.SelectedItems.ToList();
            this.grid.RaiseRowSelectionChanged();
        }

        /// <summary>
        /// Selects again the kept rows that the grid still shows.
        /// </summary>
        public void RestoreSelectedItems()
        {
            var rows = this.grid.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            this.grid.SelectedItems.Clear();
            this.grid.SelectedItems.AddRange(this.kept.Where(rows.Contains));
        }
    }

    public class CardIndexSelectionHelper
    {
        private readonly CardIndexGridControl grid;

        public CardIndexSelectionHelper(CardIndexGridControl grid)
        {
            this.grid = grid;
        }

        public CardIndexSelectionStrategy SelectionStrategy => this.grid.SelectionStrategy;

        public void SelectAll()
        {
            this.grid.SelectedItems.Clear();
            this.grid.SelectedItems.AddRange(this.grid.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>());
            this.grid.RaiseRowSelectionChanged();
        }

        public void ReverseSelection()
        {
            var reversed = (this.grid.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Except(this.grid.SelectedItems).ToList();
            this.grid.SelectedItems.Clear();
            this.grid.SelectedItems.AddRange(reversed);
            this.grid.RaiseRowSelectionChanged();
        }
    }

    /// <summary>
    /// The host window's commands.
    /// </summary>
    public static class CommonHostControl
    {
        public static readonly RoutedCommand HideInfoMessageCommand = new RoutedCommand();

        /// <summary>
        /// Shows the number of the selected rows (the parameter) in the host window's info bar.
        /// </summary>
        public static readonly RoutedCommand ShowSelectedRowsInfoMessageCommand = new RoutedCommand();
    }
}

namespace Sage.PL.Common.Controls.Commands
{
    using System.Windows.Input;

    /// <summary>
    /// The card index grid's commands; the card index control handles them.
    /// </summary>
    public static class CardIndexGridControlCommands
    {
        public static readonly RoutedUICommand Refresh = new RoutedUICommand("Odśwież", nameof(Refresh), typeof(CardIndexGridControlCommands));
    }
}
