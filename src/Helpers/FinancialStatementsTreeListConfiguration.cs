using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    /// <summary>
    /// Provides configuration methods and constants for financial statements TreeListControl.
    /// </summary>
    public static class FinancialStatementsTreeListConfiguration
    {
        private const string DefaultAmountFormat = "N2";
        private const string NameFieldName = "Name";
        private const string NameHeader = "Nazwa";
        private const string AmountFieldPrefix = "Amount";
        private const string TotalRowText = "Ogółem";
        private const string AllRowsTag = "AllRows";
        private const int DefaultNameColumnWidth = 350;
        private const int DefaultAmountColumnWidth = 120;

        /// <summary>
        /// Creates the Name column for the financial statement tree list.
        /// </summary>
        public static TreeListColumn CreateNameColumn()
        {
            var column = new TreeListColumn
            {
                FieldName = NameFieldName,
                Header = NameHeader,
                UnboundType = UnboundColumnType.String,
                AllowUnboundExpressionEditor = true,
                Width = DefaultNameColumnWidth,
                Visible = true,
                Fixed = FixedStyle.Left
            };

            // Base properties are applied after the initializer, so sorting and moving stay off
            // for every column.
            ConfigureBaseColumnProperties(column);
            return column;
        }

        /// <summary>
        /// Creates an amount column for the financial statement tree list.
        /// </summary>
        public static TreeListColumn CreateAmountColumn(FinancialStatementColumn column)
        {
            var treeListColumn = new TreeListColumn
            {
                FieldName = column.FieldName,
                Header = column.Header,
                UnboundType = UnboundColumnType.Decimal,
                AllowUnboundExpressionEditor = true,
                Width = column.Width ?? DefaultAmountColumnWidth,
                EditSettings = CreateAmountColumnSettings()
            };

            // Sorting and moving are turned off because the tree order and column order must match
            // the statement's layout.
            ConfigureBaseColumnProperties(treeListColumn);
            return treeListColumn;
        }

        /// <summary>
        /// Configures base properties shared by all TreeListColumns.
        /// </summary>
        private static void ConfigureBaseColumnProperties(TreeListColumn column)
        {
            column.AllowSorting = DefaultBoolean.False;
            column.AllowMoving = DefaultBoolean.False;
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
            column.IsSmart = true;
        }

        /// <summary>
        /// Creates text edit settings for amount columns.
        /// </summary>
        private static TextEditSettings CreateAmountColumnSettings()
        {
            return new TextEditSettings
            {
                DisplayFormat = DefaultAmountFormat,
                MaskType = MaskType.Numeric,
                HorizontalContentAlignment = EditSettingsHorizontalAlignment.Right
            };
        }

        /// <summary>
        /// Configures TreeListView properties for consistent display.
        /// </summary>
        public static void ConfigureTreeListView(TreeListView view)
        {
            if (view == null) return;

            view.AutoWidth = false;
            view.ShowTotalSummary = true;
            view.ShowIndicator = false;
            view.ShowColumnHeaders = true;
            view.AllowPerPixelScrolling = false;
        }

        /// <summary>
        /// Configures summary items for the TreeListControl.
        /// </summary>
        public static void ConfigureSummaryItems(TreeListControl treeList, bool visible = true)
        {
            // Clearing first avoids duplicate summary items when this is called again for the same
            // control.
            treeList.TotalSummary.Clear();

            // Configure name column summary (shows "Ogółem" total)
            treeList.TotalSummary.Add(new TreeListSummaryItem
            {
                Visible = visible,
                ShowInColumn = NameFieldName,
                FieldName = NameFieldName,
                SummaryType = SummaryItemType.Custom,
                DisplayFormat = TotalRowText,
                Tag = AllRowsTag
            });

            // Configure amount columns summary
            foreach (var column in treeList.Columns)
            {
                // Only fields starting with Amount get a total, so the FieldName of every amount
                // column must carry that prefix.
                if (!IsAmountColumn(column.FieldName)) continue;

                treeList.TotalSummary.Add(new TreeListSummaryItem
                {
                    Visible = visible,
                    ShowInColumn = column.FieldName,
                    FieldName = column.FieldName,
                    SummaryType = SummaryItemType.Custom,
                    DisplayFormat = DefaultAmountFormat,
                    Tag = AllRowsTag
                });
            }
        }

        /// <summary>
        /// Initializes columns and configuration for the TreeListControl.
        /// </summary>
        public static void InitializeColumns(TreeListControl treeListControl, IEnumerable<FinancialStatementColumn> columns)
        {
            // Nothing is changed when there is no view or no column list, so the existing columns
            // stay in place.
            if (treeListControl?.View == null || columns == null) return;

            // Clear existing columns and summary
            treeListControl.Columns.Clear();
            treeListControl.TotalSummary.Clear();

            // Add name column
            treeListControl.Columns.Add(CreateNameColumn());

            // Add amount columns from data
            foreach (var column in columns)
            {
                treeListControl.Columns.Add(CreateAmountColumn(column));
            }

            // Configure summary and view
            ConfigureSummaryItems(treeListControl);
            ConfigureTreeListView(treeListControl.View);
        }

        /// <summary>
        /// Determines if a field name represents an amount column.
        /// </summary>
        public static bool IsAmountColumn(string fieldName)
        {
            return !string.IsNullOrEmpty(fieldName) && fieldName.StartsWith(AmountFieldPrefix);
        }
    }
}
