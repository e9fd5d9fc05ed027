// Plain stand-in for the DevExpress WPF grid (DevExpress.Xpf.Grid): the rows it is given, its
// columns, sorting, its filter string and total summaries behave as such; drawing does nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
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
        Cell
    }

    public enum MultiSelectMode
    {
        None,
        Row,
        MultipleRow
    }

    public enum ShowFilterPanelMode
    {
        Default,
        Never
    }

    public enum AutoGenerateColumnsMode
    {
        None
    }

    public enum ShowSearchPanelMode
    {
        Default,
        HotKey,
        Never
    }

    public class GridColumn : ColumnBase
    {
        private int sortIndex = -1;

        internal GridControl Owner { get; set; }

        /// <summary>
        /// The value a column shows when it names no field.
        /// </summary>
        public System.Windows.Data.BindingBase Binding { get; set; }

        public BaseEditSettings EditSettings { get; set; }

        public object Header { get; set; }

        public bool ReadOnly { get; set; }

        public override object HeaderCaption => this.Header;

        public GridColumnWidth Width { get; set; }

        public bool Visible { get; set; } = true;

        public DefaultBoolean AllowEditing { get; set; }

        public DefaultBoolean AllowColumnFiltering { get; set; }

        public Style PrintCellStyle { get; set; }

        public Style PrintColumnHeaderStyle { get; set; }

        /// <summary>
        /// The column's place among the grid's visible columns; -1 when hidden.
        /// </summary>
        public int ActualVisibleIndex => this.Visible ? this.Owner?.Columns.Where(c => c.Visible).ToList().IndexOf(this) ?? -1 : -1;

        /// <summary>
        /// The grid's total summaries of the column with their values.
        /// </summary>
        public IList<GridTotalSummaryData> TotalSummaries => this.Owner?.TotalSummary.Where(s => s.FieldName == this.FieldName)
            .Select(s => new GridTotalSummaryData { Value = this.Owner.GetTotalSummaryValue(s) }).ToList() ?? new List<GridTotalSummaryData>();

        public ColumnSortMode SortMode { get; set; }

        public DataTemplate CellTemplate { get; set; }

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
        public PopupBaseEdit PopupBaseEdit { get; }
    }

    public delegate void FilterPopupEventHandler(object sender, FilterPopupEventArgs e);

    /// <summary>
    /// The view of a grid: its options, the focused row and the search text.
    /// </summary>
    public class TableView : Control
    {
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(TableView));

        public static readonly DependencyProperty NavigationStyleProperty = DependencyProperty.Register(nameof(NavigationStyle), typeof(GridViewNavigationStyle), typeof(TableView));

        internal GridControl Owner { get; set; }

        public string SearchString { get; set; }

        public bool AllowEditing
        {
            get => (bool)this.GetValue(AllowEditingProperty);
            set => this.SetValue(AllowEditingProperty, value);
        }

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
        /// There is no printer: nothing is printed.
        /// </summary>
        public void Print()
        {
        }

        /// <summary>
        /// Writes the shown columns' headers and the rows' values, a line each with a tab between cells.
        /// </summary>
        public void ExportToXlsx(Stream stream, DevExpress.XtraPrinting.XlsxExportOptionsEx options)
        {
            var columns = this.Owner.Columns.Where(c => c.Visible).ToList();
            var writer = new StreamWriter(stream);
            writer.WriteLine(string.Join("\t", columns.Select(c => c.Header ?? c.FieldName)));
            for (int handle = 0; handle < this.Owner.VisibleRowCount; handle++)
            {
                writer.WriteLine(string.Join("\t", columns.Select(c => this.Owner.GetCellValue(handle, c.FieldName))));
            }

            writer.Flush();
        }

        public bool AllowPerPixelScrolling { get; set; }

        public bool AutoWidth { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool ShowIndicator { get; set; }

        public bool ShowHorizontalLines { get; set; }

        public bool ShowVerticalLines { get; set; }

        public bool PrintAutoWidth { get; set; }

        public Style PrintCellStyle { get; set; }

        public Style PrintColumnHeaderStyle { get; set; }

        public bool AllowColumnFiltering { get; set; }

        public bool ShowAutoFilterRow { get; set; }

        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }

        public bool ShowSearchPanelCloseButton { get; set; }

        public bool ShowCheckBoxSelectorColumn { get; set; }

        public DefaultBoolean AllowFilterEditor { get; set; }

        public int FilterRowDelay { get; set; }

        public bool ImmediateUpdateRowPosition { get; set; }

        public GridViewNavigationStyle NavigationStyle
        {
            get => (GridViewNavigationStyle)this.GetValue(NavigationStyleProperty);
            set => this.SetValue(NavigationStyleProperty, value);
        }

        public bool IsTotalSummaryMenuEnabled { get; set; }

        public bool ShowTotalSummary { get; set; }

        public ShowSearchPanelMode ShowSearchPanelMode { get; set; }

        public int FocusedRowHandle { get; set; }

        public event FilterPopupEventHandler ShowFilterPopup;

        public event GridRowValidationEventHandler ValidateRow;

        /// <summary>
        /// Ends a cell edit; the stand-in opens no editor, so there is nothing to commit.
        /// </summary>
        public void CommitEditing()
        {
        }

        public void MoveNextRow() => this.FocusedRowHandle = Math.Min(this.FocusedRowHandle + 1, this.Owner.VisibleRowCount - 1);

        /// <summary>
        /// Ends the cell edit; the edited value is already in the row.
        /// </summary>
        public void CloseEditor()
        {
        }
    }

    /// <summary>
    /// A data control with rows, selected rows and a filter string.
    /// </summary>
    public class DataControlBase : Control
    {
        public const int InvalidRowHandle = int.MinValue;

        public const int AutoFilterRowHandle = int.MinValue + 1;

        private string filterString = string.Empty;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(DataControlBase),
            new PropertyMetadata(null, (d, e) => ((DataControlBase)d).ItemsSourceChanged?.Invoke(d, new ItemsSourceChangedEventArgs())));

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            nameof(SelectedItems), typeof(IList), typeof(DataControlBase), new PropertyMetadata(null, OnSelectedItemsChanged));

        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            nameof(CurrentItem), typeof(object), typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The selected rows; a change to the list raises <see cref="SelectionChanged"/>.
        /// </summary>
        public IList SelectedItems
        {
            get => (IList)this.GetValue(SelectedItemsProperty);
            set => this.SetValue(SelectedItemsProperty, value);
        }

        public object CurrentItem
        {
            get => this.GetValue(CurrentItemProperty);
            set => this.SetValue(CurrentItemProperty, value);
        }

        /// <summary>
        /// The value of the current row's cell in the current column, when it has been set.
        /// </summary>
        public object CurrentCellValue { get; set; }

        public event ItemsSourceChangedEventHandler ItemsSourceChanged;

        public event GridSelectionChangedEventHandler SelectionChanged;

        public event CustomColumnSortEventHandler CustomColumnSort;

        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

        /// <summary>
        /// Writes the columns' field names in their order.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            new XElement("Layout", this.GetColumns().Select(c => new XElement("Column", new XAttribute("FieldName", c.FieldName ?? string.Empty)))).Save(stream);
        }

        /// <summary>
        /// Puts the columns named in a saved layout in its order; other columns follow.
        /// </summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            List<string> order = XElement.Load(stream).Elements("Column").Select(c => (string)c.Attribute("FieldName")).ToList();
            if (this.GetColumns() is ObservableCollection<GridColumn> columns)
            {
                foreach (GridColumn column in columns.Where(c => order.Contains(c.FieldName)).OrderBy(c => order.IndexOf(c.FieldName)).ToList())
                {
                    columns.Move(columns.IndexOf(column), columns.Count - 1);
                }
            }
        }

        protected virtual IList<GridColumn> GetColumns() => new List<GridColumn>();

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControlBase)d;
            if (e.OldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= control.OnSelectedItemsCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += control.OnSelectedItemsCollectionChanged;
            }

            control.OnSelectionChanged();
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => this.OnSelectionChanged();

        /// <summary>
        /// Tells of a change of the selected rows: raises <see cref="SelectionChanged"/>.
        /// </summary>
        protected virtual void OnSelectionChanged() => this.SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());

        /// <summary>
        /// The filter criterion, trimmed; empty when blank. Setting it raises <see cref="FilterChanged"/>.
        /// </summary>
        public string FilterString
        {
            get => this.filterString;
            set
            {
                this.filterString = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
                this.FilterChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public event RoutedEventHandler FilterChanged;

        /// <summary>
        /// The filter is kept whole, never by column: no column has a filter of its own.
        /// </summary>
        public CriteriaOperator GetColumnFilterCriteria(string fieldName) => null;

        /// <summary>
        /// No column has a filter of its own (see <see cref="GetColumnFilterCriteria"/>), so there is nothing to clear.
        /// </summary>
        public void ClearColumnFilter(string fieldName)
        {
        }
    }

    /// <summary>
    /// A grid: columns, sorting and totals over the rows it is given.
    /// </summary>
    public class GridControl : DataControlBase
    {
        private readonly List<GridColumn> sorted = new List<GridColumn>();

        private TableView view;

        public GridControl()
        {
            this.Columns.CollectionChanged += (s, e) => this.Columns.ToList().ForEach(c => c.Owner = this);
            this.view = new TableView { Owner = this };
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }

        public TableView View
        {
            get => this.view;
            set
            {
                this.view = value;
                this.view.Owner = this;
            }
        }

        public MultiSelectMode SelectionMode { get; set; }

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();

        public IList<GridSortInfo> SortInfo => this.sorted.Select(c => new GridSortInfo { FieldName = c.FieldName }).ToList();

        public int VisibleRowCount => this.ItemsSource?.Cast<object>().Count() ?? 0;

        public int TotalRowsCount => this.VisibleRowCount;

        public event RoutedEventHandler StartSorting;

        /// <summary>
        /// Reads the rows again; the stand-in keeps no copy of them, so it reads them when asked.
        /// </summary>
        public void RefreshData()
        {
        }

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
                .Sum(row => Convert.ToDecimal(RowFields.Value(row, item.FieldName) ?? 0m));
        }

        public event BeforeLoadLayoutEventHandler BeforeLoadLayout;

        public event CurrentItemChangedEventHandler CurrentItemChanged;

        public event CopyingToClipboardEventHandler CopyingToClipboard;

        public GridColumn CurrentColumn { get; set; }

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < this.VisibleRowCount ? this.ItemsSource.Cast<object>().ElementAt(rowHandle) : null;

        public object GetCellValue(int rowHandle, string fieldName)
        {
            object row = this.GetRow(rowHandle);
            return row == null ? null : RowFields.Value(row, fieldName);
        }

        /// <summary>
        /// The row under the view's focused row.
        /// </summary>
        public object GetFocusedRow() => this.GetRow(this.View.FocusedRowHandle);

        /// <summary>
        /// The handle of the first row whose field holds the value; <see cref="DataControlBase.InvalidRowHandle"/> when there is none.
        /// </summary>
        public int FindRowByValue(string fieldName, object value)
        {
            int handle = (this.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).ToList()
                .FindIndex(row => Equals(RowFields.Value(row, fieldName), value));
            return handle < 0 ? InvalidRowHandle : handle;
        }

        public void BeginDataUpdate()
        {
        }

        public void EndDataUpdate()
        {
        }

        public void UnselectAll() => this.SelectedItems?.Clear();

        /// <summary>
        /// Adds the row to the selected rows and raises <see cref="SelectedItemChanged"/>.
        /// </summary>
        public void SelectItem(int rowHandle)
        {
            object row = this.GetRow(rowHandle);
            if (this.SelectedItems == null)
            {
                this.SelectedItems = new List<object>();
            }

            if (row != null && !this.SelectedItems.Contains(row))
            {
                this.SelectedItems.Add(row);
                this.SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(row));
            }
        }

        /// <summary>
        /// Writes the layout version and the columns in their order.
        /// </summary>
        public void SaveLayoutToXml(string path)
        {
            new XElement("Layout", new XAttribute("Version", DevExpress.Xpf.Core.Serialization.DXSerializer.GetLayoutVersion(this) ?? string.Empty),
                this.Columns.Select(c => new XElement("Column", new XAttribute("FieldName", c.FieldName ?? string.Empty)))).Save(path);
        }

        /// <summary>
        /// Puts the columns in the saved order, unless a <see cref="BeforeLoadLayout"/> handler refuses the saved version.
        /// </summary>
        public void RestoreLayoutFromXml(string path)
        {
            var args = new BeforeLoadLayoutEventArgs((string)XElement.Load(path).Attribute("Version"));
            this.BeforeLoadLayout?.Invoke(this, args);
            if (args.Allow)
            {
                using (Stream stream = File.OpenRead(path))
                {
                    this.RestoreLayoutFromStream(stream);
                }
            }
        }

        protected override IList<GridColumn> GetColumns() => this.Columns;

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
