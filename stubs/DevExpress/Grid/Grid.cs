// Plain stand-in for the DevExpress WPF grid (DevExpress.Xpf.Grid): the rows it is given, its
// columns, sorting, column filters and total summaries behave as such; drawing does nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    public enum GridViewNavigationStyle
    {
        Row,
        Cell,
        None
    }

    public enum MultiSelectMode
    {
        None,
        Row,
        Cell
    }

    public enum ShowSearchPanelMode
    {
        Default,
        HotKey,
        Always,
        Never
    }

    public class GridColumn
    {
        private int sortIndex = -1;

        internal GridControl Owner { get; set; }

        public string FieldName { get; set; }

        public object Header { get; set; }

        public bool ReadOnly { get; set; }

        public bool Visible { get; set; } = true;

        public BaseEditSettings EditSettings { get; set; }

        public ColumnSortOrder SortOrder { get; set; }

        /// <summary>
        /// The column's place among the sorted columns; -1 when it is not sorted.
        /// </summary>
        public int SortIndex
        {
            get => this.sortIndex;
            set
            {
                this.sortIndex = value;
                this.Owner?.MoveSort(this);
                if (value >= 0 && this.SortOrder == ColumnSortOrder.None)
                {
                    this.SortOrder = ColumnSortOrder.Ascending;
                }
            }
        }
    }

    /// <summary>
    /// The grid's columns; the card index host shows a column for each field the code names, so a
    /// column is added when it is first asked for.
    /// </summary>
    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName] => this.GetColumnByFieldName(fieldName);

        public GridColumn GetColumnByFieldName(string fieldName)
        {
            GridColumn column = this.FirstOrDefault(c => c.FieldName == fieldName);
            if (column == null)
            {
                column = new GridColumn { FieldName = fieldName };
                this.Add(column);
            }

            return column;
        }
    }

    public class GridSortInfo
    {
        public string FieldName { get; set; }
    }

    public class GridSummaryItem
    {
        public string FieldName { get; set; }

        public string DisplayFormat { get; set; }

        public SummaryItemType SummaryType { get; set; }
    }

    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
    {
        public GridSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            var item = new GridSummaryItem { SummaryType = summaryType, FieldName = fieldName };
            this.Add(item);
            return item;
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }

    public class FilterPopupEventArgs : RoutedEventArgs
    {
        public FilterPopupEventArgs(PopupBaseEdit popupBaseEdit)
        {
            this.PopupBaseEdit = popupBaseEdit;
        }

        public PopupBaseEdit PopupBaseEdit { get; }
    }

    public delegate void FilterPopupEventHandler(object sender, FilterPopupEventArgs e);

    /// <summary>
    /// The view of a grid: its options and the focused row.
    /// </summary>
    public class TableView : Control
    {
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(TableView));

        internal GridControl Owner { get; set; }

        public string SearchString { get; set; }

        public bool AllowEditing
        {
            get => (bool)this.GetValue(AllowEditingProperty);
            set => this.SetValue(AllowEditingProperty, value);
        }

        public bool ShowGroupPanel { get; set; }

        public Style PrintCellStyle { get; set; }

        /// <summary>
        /// The editor open in the focused cell; null when none is.
        /// </summary>
        public BaseEdit ActiveEditor { get; private set; }

        public event CellValueChangedEventHandler CellValueChanging;

        public event RowDoubleClickEventHandler RowDoubleClick;

        public event ShowingEditorEventHandler ShowingEditor;

        /// <summary>
        /// Opens the editor of the current column's settings in the focused cell, unless a handler cancels it or editing is off.
        /// </summary>
        public void ShowEditor()
        {
            var args = new ShowingEditorEventArgs();
            this.ShowingEditor?.Invoke(this, args);
            GridColumn column = this.Owner.CurrentColumn;
            if (args.Cancel || !this.AllowEditing || column == null || column.ReadOnly)
            {
                return;
            }

            this.ActiveEditor = column.EditSettings is SpinEditSettings ? new SpinEdit() : new BaseEdit();
            this.ActiveEditor.EditValue = this.Owner.GetCellValue(this.FocusedRowHandle, column.FieldName);
        }

        /// <summary>
        /// Writes the editor's value to the focused row's field of the current column.
        /// </summary>
        public void PostEditor()
        {
            object row = this.Owner.GetRow(this.FocusedRowHandle);
            var property = row?.GetType().GetProperty(this.Owner.CurrentColumn?.FieldName ?? string.Empty);
            if (this.ActiveEditor != null && property != null)
            {
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(row, this.ActiveEditor.EditValue == null ? null : Convert.ChangeType(this.ActiveEditor.EditValue, type));
            }
        }

        /// <summary>
        /// The user typed a value in the cell: raises <see cref="CellValueChanging"/>.
        /// </summary>
        public void RaiseCellValueChanging(object value)
        {
            object oldValue = this.ActiveEditor?.EditValue;
            if (this.ActiveEditor != null)
            {
                this.ActiveEditor.EditValue = value;
            }

            this.CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(this.FocusedRowHandle, this.Owner.CurrentColumn, value, oldValue));
        }

        public void RaiseRowDoubleClick(GridViewHitInfoBase hitInfo) => this.RowDoubleClick?.Invoke(this, new RowDoubleClickEventArgs(hitInfo));

        /// <summary>
        /// Writes the shown columns' headers and the rows' values, a line each with a tab between cells.
        /// </summary>
        public void ExportToXlsx(System.IO.Stream stream, DevExpress.XtraPrinting.XlsxExportOptionsEx options)
        {
            var columns = this.Owner.Columns.Where(c => c.Visible).ToList();
            var writer = new System.IO.StreamWriter(stream);
            writer.WriteLine(string.Join("\t", columns.Select(c => c.Header ?? c.FieldName)));
            for (int handle = 0; handle < this.Owner.VisibleRowCount; handle++)
            {
                writer.WriteLine(string.Join("\t", columns.Select(c => this.Owner.GetCellValue(handle, c.FieldName))));
            }

            writer.Flush();
        }

        public DefaultBoolean AllowFilterEditor { get; set; }

        public int FilterRowDelay { get; set; }

        public bool ImmediateUpdateRowPosition { get; set; }

        public GridViewNavigationStyle NavigationStyle { get; set; }

        public bool IsTotalSummaryMenuEnabled { get; set; }

        public bool ShowTotalSummary { get; set; }

        public ShowSearchPanelMode ShowSearchPanelMode { get; set; }

        public int FocusedRowHandle { get; set; }

        public event FilterPopupEventHandler ShowFilterPopup;

        public void MoveNextRow() => this.FocusedRowHandle = Math.Min(this.FocusedRowHandle + 1, this.Owner.VisibleRowCount - 1);

        public void RaiseShowFilterPopup(PopupBaseEdit edit) => this.ShowFilterPopup?.Invoke(this, new FilterPopupEventArgs(edit));
    }

    /// <summary>
    /// A data control with rows and column filters.
    /// </summary>
    public class DataControlBase : Control
    {
        public const int InvalidRowHandle = int.MinValue;

        public const int AutoFilterRowHandle = int.MinValue + 1;

        private readonly Dictionary<string, string> columnFilters = new Dictionary<string, string>();

        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// The column filters joined into one criterion.
        /// </summary>
        public string FilterString
        {
            get => this.columnFilters.Values.Select(CriteriaOperator.Parse).Aggregate((CriteriaOperator)null, (all, next) => all & next)?.ToString() ?? string.Empty;
        }

        public event RoutedEventHandler FilterChanged;

        public void SetColumnFilter(string fieldName, string criteria)
        {
            this.columnFilters[fieldName] = criteria;
            this.FilterChanged?.Invoke(this, new RoutedEventArgs());
        }

        public CriteriaOperator GetColumnFilterCriteria(string fieldName)
            => this.columnFilters.TryGetValue(fieldName, out string criteria) ? CriteriaOperator.Parse(criteria) : null;

        public void ClearColumnFilter(string fieldName)
        {
            if (this.columnFilters.Remove(fieldName))
            {
                this.FilterChanged?.Invoke(this, new RoutedEventArgs());
            }
        }
    }

    /// <summary>
    /// A grid: columns, sorting and totals over the rows it is given.
    /// </summary>
    public class GridControl : DataControlBase
    {
        private readonly List<GridColumn> sorted = new List<GridColumn>();

        public GridControl()
        {
            this.Columns.CollectionChanged += (s, e) => this.Columns.ToList().ForEach(c => c.Owner = this);
            this.View = new TableView();
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public TableView View
        {
            get => field;
            set
            {
                field = value;
                value.Owner = this;
            }
        }

        public MultiSelectMode SelectionMode { get; set; }

        public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();

        public IList<GridSortInfo> SortInfo => this.sorted.Select(c => new GridSortInfo { FieldName = c.FieldName }).ToList();

        public int VisibleRowCount => this.ItemsSource?.Cast<object>().Count() ?? 0;

        public int TotalRowsCount => this.VisibleRowCount;

        public event RoutedEventHandler StartSorting;

        /// <summary>
        /// The sum of the item's column over the rows; <c>null</c> when the item sums nothing.
        /// </summary>
        public object GetTotalSummaryValue(GridSummaryItem item)
        {
            if (item.SummaryType != SummaryItemType.Sum)
            {
                return item.SummaryType == SummaryItemType.Count ? (object)this.VisibleRowCount : null;
            }

            return (this.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                .Sum(row => Convert.ToDecimal(row.GetType().GetProperty(item.FieldName)?.GetValue(row) ?? 0m));
        }

        public event BeforeLoadLayoutEventHandler BeforeLoadLayout;

        public event CopyingToClipboardEventHandler CopyingToClipboard;

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public GridColumn CurrentColumn { get; set; }

        /// <summary>
        /// The selected rows.
        /// </summary>
        public List<object> SelectedItems => this.SelectedRowHandles.Select(this.GetRow).ToList();

        public object GetFocusedRow() => this.CurrentItem;

        public object GetCellValue(int rowHandle, string fieldName)
        {
            object row = this.GetRow(rowHandle);
            return row?.GetType().GetProperty(fieldName ?? string.Empty)?.GetValue(row);
        }

        public void RefreshData()
        {
        }

        /// <summary>
        /// Copies the selected rows; a <see cref="CopyingToClipboard"/> handler that marks the copy handled does it itself.
        /// </summary>
        public void CopyToClipboard()
        {
            var args = new CopyingToClipboardEventArgs();
            this.CopyingToClipboard?.Invoke(this, args);
            if (!args.Handled)
            {
                Clipboard.SetText(string.Join(Environment.NewLine, this.SelectedRowHandles.Select(h => string.Join("\t",
                    this.Columns.Where(c => c.Visible).Select(c => this.GetCellValue(h, c.FieldName))))));
            }
        }

        public event CurrentItemChangedEventHandler CurrentItemChanged;

        /// <summary>
        /// The row under the view's focused row.
        /// </summary>
        public object CurrentItem => this.GetRow(this.View.FocusedRowHandle);

        /// <summary>
        /// The handles of the selected rows.
        /// </summary>
        public List<int> SelectedRowHandles { get; } = new List<int>();

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < this.VisibleRowCount ? this.ItemsSource.Cast<object>().ElementAt(rowHandle) : null;

        /// <summary>
        /// The handle of the first row whose field holds the value; <see cref="DataControlBase.InvalidRowHandle"/> when there is none.
        /// </summary>
        public int FindRowByValue(string fieldName, object value)
        {
            int handle = (this.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).ToList()
                .FindIndex(row => Equals(row.GetType().GetProperty(fieldName)?.GetValue(row), value));
            return handle < 0 ? InvalidRowHandle : handle;
        }

        public void BeginDataUpdate()
        {
        }

        public void EndDataUpdate()
        {
        }

        public void UnselectAll() => this.SelectedRowHandles.Clear();

        public void SelectItem(int rowHandle)
        {
            if (!this.SelectedRowHandles.Contains(rowHandle))
            {
                object oldItem = this.SelectedItems.FirstOrDefault();
                this.SelectedRowHandles.Add(rowHandle);
                this.SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(oldItem, this.GetRow(rowHandle)));
            }
        }

        /// <summary>
        /// Moves the focus to the row and raises <see cref="CurrentItemChanged"/>.
        /// </summary>
        public void FocusRow(int rowHandle)
        {
            object oldItem = this.CurrentItem;
            this.View.FocusedRowHandle = rowHandle;
            this.CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(oldItem, this.CurrentItem));
        }

        /// <summary>
        /// Writes the layout version and the columns in their order.
        /// </summary>
        public void SaveLayoutToXml(string path)
        {
            new XElement("Layout", new XAttribute("Version", DXSerializer.GetLayoutVersion(this) ?? string.Empty),
                this.Columns.Select(c => new XElement("Column", new XAttribute("FieldName", c.FieldName)))).Save(path);
        }

        /// <summary>
        /// Puts the columns in the saved order, unless a <see cref="BeforeLoadLayout"/> handler refuses the saved version.
        /// </summary>
        public void RestoreLayoutFromXml(string path)
        {
            XElement layout = XElement.Load(path);
            var args = new BeforeLoadLayoutEventArgs((string)layout.Attribute("Version"));
            this.BeforeLoadLayout?.Invoke(this, args);
            if (!args.Allow)
            {
                return;
            }

            var order = layout.Elements("Column").Select(c => (string)c.Attribute("FieldName")).ToList();
            foreach (GridColumn column in this.Columns.Where(c => order.Contains(c.FieldName)).OrderBy(c => order.IndexOf(c.FieldName)).ToList())
            {
                this.Columns.Move(this.Columns.IndexOf(column), this.Columns.Count - 1);
            }
        }

        public void RaiseStartSorting() => this.StartSorting?.Invoke(this, new RoutedEventArgs());

        internal void MoveSort(GridColumn column)
        {
            this.sorted.Remove(column);
            if (column.SortIndex >= 0)
            {
                this.sorted.Insert(Math.Min(column.SortIndex, this.sorted.Count), column);
            }
        }
    }
}
