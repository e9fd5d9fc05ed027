/*
 * Hosts the opening turnovers card index in a grid and exports its rows to Excel or PDF. Column
 * filtering, the search panel and the checkbox selector column are turned off. After each
 * collection load, the grid is set back to an ascending Account sort unless that sort is already
 * in place, and four debit and credit totals are recomputed from the view model's full queryable.
 * A nested comparer orders account numbers segment by segment, numerically where both segments
 * parse as integers; the grid's custom sort and the export both use it. Handlers attached in the
 * constructor are detached in ClosingFrame.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.Export;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for OpeningTurnoversCardIndexView.xaml
    /// </summary>
    public partial class OpeningTurnoversCardIndexView : IExport
    {
        /// <summary>
        /// Fixed identifier assigned to the card index control before its Initialize call.
        /// </summary>
        private const string StableUniqueId = "OpeningTurnoversCardIndexView";
        /// <summary>
        /// Field name that drives both the default sort and the custom account comparison, so it
        /// must match the grid column's FieldName.
        /// </summary>
        private const string AccountFieldName = "Account";

        private readonly OpeningTurnoversCardIndexViewModel _viewModel;
        private readonly IOpeningTurnoversExportService _exportService;
        /// <summary>
        /// Set once this view has put the Account sort in place; together with the live grid state
        /// it lets later loads skip re-sorting.
        /// </summary>
        private bool _defaultSortingApplied;
        /// <summary>
        /// Re-entry guard that is true only while ApplyDefaultSorting is rewriting column sort
        /// settings, so a nested call during that change returns at once.
        /// </summary>
        private bool _applyingSorting;

        public OpeningTurnoversCardIndexView(
            OpeningTurnoversCardIndexViewModel viewModel,
            OpeningTurnoversExportService exportService,
            LayoutManagerViewModel layoutManagerViewModel,
            ISettingsService settingsService,
            ICardIndexIdentifiersRepository identifiersRepository,
            ICommonLayoutSettingsService layoutSettingsService,
            App.Interfaces.IShellNavigator shellNavigator,
            IShowMessage showMessageService,
            ISearchColumnFilter searchColumnFilter) : base(viewModel)
        {
            _viewModel = viewModel;
            _exportService = exportService;

            // InitializeComponent must run first so that named elements such as CardIndexControl
            // and the summary text blocks exist before they are used.
            InitializeComponent();
            Initialize(CardIndexControl, showMessageService);

            CardIndexControl.UniqueId = StableUniqueId;
            CardIndexControl.Initialize(
                viewModel,
                layoutManagerViewModel,
                settingsService,
                identifiersRepository,
                layoutSettingsService,
                shellNavigator,
                new ResourceDictionary
                {
                    Source = new System.Uri(
                        "pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml")
                },
                messageService: showMessageService,
                userSettingsService: null,
                cardLastViewedRepository: null,
                searchColumnFilter: searchColumnFilter,
                cardIndexClipboardCopier: new CardIndexClipboardCopier(
                    viewModel.Source,
                    16384));

            // Grid tweaks and event hooks apply only when the grid is a CardIndexGridControl;
            // ClosingFrame uses the same check, so subscription and removal stay paired.
            if (CardIndexGrid is CardIndexGridControl cardIndexGrid)
            {
                DisableColumnFiltering(cardIndexGrid);
                DisableSearchAndLayoutBar(cardIndexGrid);
                DisableCheckboxSelectorColumn(cardIndexGrid);
                // After each load the default Account sort is restored if needed and the totals
                // are refreshed; the custom sort handler supplies the account ordering itself.
                cardIndexGrid.AfterCollectionLoaded += CardIndexGridControl_AfterCollectionLoaded;
                cardIndexGrid.CustomColumnSort += CardIndexGridControl_CustomColumnSort;
            }
        }

        public void ExportGridDataToExcel()
        {
            // Rows come from the view model's queryable sorted by account, not from the grid's
            // current view, and the file name carries the current date.
            this._exportService.ExportToExcel(this.GetExportData(), CreateExportFileName());
        }

        public void ExportGridDataToExcel(string fileName = "", bool exportSelectedRowsOnly = false)
        {
            this.ExportGridDataToExcel();
        }

        public void ExportGridDataToPdf(bool smallFontSize = false, string fileName = "")
        {
            this._exportService.ExportToPdf(this.GetExportData(), CreateExportFileName());
        }

        public void ExportGridDataToPdf(string[] parameters, bool smallFontSize = false, bool exportSelectedRowsOnly = false, DateTime? companyDate = null)
        {
            this.ExportGridDataToPdf(smallFontSize);
        }

        public DataTable ExportGridDataToDataTable()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Detaches the two grid handlers added in the constructor before the base closing logic
        /// runs.
        /// </summary>
        public override void ClosingFrame()
        {
            if (CardIndexGrid is CardIndexGridControl cardIndexGrid)
            {
                cardIndexGrid.AfterCollectionLoaded -= CardIndexGridControl_AfterCollectionLoaded;
                cardIndexGrid.CustomColumnSort -= CardIndexGridControl_CustomColumnSort;
            }

            base.ClosingFrame();
        }

        /// <summary>
        /// Sorting runs before the totals are refreshed; the totals read the unsorted queryable, so
        /// their values do not depend on row order.
        /// </summary>
        private void CardIndexGridControl_AfterCollectionLoaded()
        {
            ApplyDefaultSorting();
            UpdateSummary();
        }

        /// <summary>
        /// Turns filtering off on each column present at call time and, when the view is a
        /// TableView, at view level too: no filter editor, no auto-filter row and no filter panel.
        /// </summary>
        private static void DisableColumnFiltering(CardIndexGridControl grid)
        {
            foreach (var column in grid.Columns)
            {
                column.AllowColumnFiltering = DefaultBoolean.False;
            }

            if (grid.View is TableView tableView)
            {
                tableView.AllowColumnFiltering = false;
                tableView.AllowFilterEditor = DefaultBoolean.False;
                tableView.ShowAutoFilterRow = false;
                tableView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            }
        }

        private static void DisableSearchAndLayoutBar(CardIndexGridControl grid)
        {
            if (grid.View is TableView tableView)
            {
                // Hide the DevExpress GridSearchPanelControl (search box with magnifier + close button)
                tableView.ShowSearchPanelMode = ShowSearchPanelMode.Never;
                tableView.ShowSearchPanelCloseButton = false;
            }
        }

        private static void DisableCheckboxSelectorColumn(CardIndexGridControl grid)
        {
            if (grid.View is TableView tableView)
            {
                tableView.ShowCheckBoxSelectorColumn = false;
            }
        }

        /// <summary>
        /// A null view model or queryable yields an empty list. The rows are materialized first so
        /// the comparer runs in memory, and OrderBy is stable, so rows with equal accounts keep
        /// their queryable order.
        /// </summary>
        private IReadOnlyList<OpeningTurnoversCardIndexDTO> GetSortedExportRows()
        {
            var rows = _viewModel?.Queryable?.Cast<OpeningTurnoversCardIndexDTO>().ToList()
                ?? new List<OpeningTurnoversCardIndexDTO>();

            return rows
                .OrderBy(x => x, OpeningTurnoversExportRowComparer.Instance)
                .ToList();
        }

        private void ApplyDefaultSorting()
        {
            // Returns early when the grid is not a CardIndexGridControl or when a sort change
            // started by this method is still in progress.
            if (!(CardIndexGrid is CardIndexGridControl cardIndexGrid) || _applyingSorting)
            {
                return;
            }

            var accountColumn = cardIndexGrid.Columns.FirstOrDefault(x => x.FieldName == AccountFieldName);
            // Nothing to do if there is no Account column or it is already the single ascending
            // sort set by this view; a user sort on another column fails that check, so the next
            // load resets to Account.
            if (accountColumn == null || IsDefaultSortingAlreadyApplied(cardIndexGrid, accountColumn))
            {
                return;
            }

            // The finally block clears the guard even if a column setter throws, so later loads
            // can sort again.
            try
            {
                _applyingSorting = true;
                // All columns are cleared first so that Account ends up as the only sort, at index
                // 0.
                ClearSorting(cardIndexGrid);
                accountColumn.SortOrder = ColumnSortOrder.Ascending;
                accountColumn.SortIndex = 0;
                _defaultSortingApplied = true;
            }
            finally
            {
                _applyingSorting = false;
            }
        }

        private bool IsDefaultSortingAlreadyApplied(CardIndexGridControl grid, GridColumn accountColumn)
        {
            // True only when this view applied the sort earlier, the grid holds exactly one sort
            // entry, that entry is Account and the column is ascending; for example, Account
            // ascending plus a second sort column gives false.
            return _defaultSortingApplied
                && grid.SortInfo.Count == 1
                && grid.SortInfo[0].FieldName == AccountFieldName
                && accountColumn.SortOrder == ColumnSortOrder.Ascending;
        }

        private static void ClearSorting(CardIndexGridControl grid)
        {
            foreach (var column in grid.Columns)
            {
                // SortIndex -1 together with SortOrder None drops the column from the grid's sort
                // list.
                column.SortIndex = -1;
                column.SortOrder = ColumnSortOrder.None;
            }
        }

        private void CardIndexGridControl_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // Other columns keep the grid's own comparison because Handled stays false.
            if (e?.Column?.FieldName != AccountFieldName)
            {
                return;
            }

            // Non-string cell values become null and are then ordered like blank accounts, ahead
            // of all others.
            var leftValue = e.Value1 as string;
            var rightValue = e.Value2 as string;
            e.Result = OpeningTurnoversExportRowComparer.Instance.Compare(leftValue, rightValue);
            // Handled tells the grid to use Result instead of its own comparison.
            e.Handled = true;
        }

        private IEnumerable<OpeningTurnoversCardIndexDTO> GetExportData()
        {
            return this.GetSortedExportRows();
        }

        private void UpdateSummary()
        {
            var rows = _viewModel?.Queryable?.Cast<OpeningTurnoversCardIndexDTO>().ToList()
                ?? new List<OpeningTurnoversCardIndexDTO>();
            // Totals are computed from every row in the queryable, whatever the grid's sorting; a
            // null view model or queryable gives an empty row list.
            var summary = OpeningTurnoversSummaryCalculator.Calculate(rows);

            BalanceDebitSummaryText.Text = FormatAmount(summary.BalanceDebit);
            BalanceCreditSummaryText.Text = FormatAmount(summary.BalanceCredit);
            OffBalanceDebitSummaryText.Text = FormatAmount(summary.OffBalanceDebit);
            OffBalanceCreditSummaryText.Text = FormatAmount(summary.OffBalanceCredit);
        }

        private static string FormatAmount(decimal amount)
        {
            // N2 uses the current culture's group and decimal separators with two decimals; for
            // example, 1234.5 gives 1,234.50 under an English culture.
            return amount.ToString("N2");
        }

        private static string CreateExportFileName()
        {
            // Fixed prefix plus the local current date in year-month-day form, so two exports on
            // the same day produce the same name.
            return $"Obroty_rozpoczęcia_{DateTime.Now:yyyy-MM-dd}";
        }

        /// <summary>
        /// One singleton instance serves both whole rows, for the export, and raw account strings,
        /// for the grid custom sort.
        /// </summary>
        private sealed class OpeningTurnoversExportRowComparer : IComparer<OpeningTurnoversCardIndexDTO>, IComparer<string>
        {
            public static readonly OpeningTurnoversExportRowComparer Instance = new OpeningTurnoversExportRowComparer();

            public int Compare(OpeningTurnoversCardIndexDTO left, OpeningTurnoversCardIndexDTO right)
            {
                return Compare(left.Account, right.Account);
            }

            public int Compare(string leftAccount, string rightAccount)
            {
                // The same reference, including both null, compares equal immediately.
                if (ReferenceEquals(leftAccount, rightAccount))
                {
                    return 0;
                }

                // Null, empty or whitespace accounts sort before any non-blank account and compare
                // equal to each other.
                if (string.IsNullOrWhiteSpace(leftAccount))
                {
                    return string.IsNullOrWhiteSpace(rightAccount) ? 0 : -1;
                }

                if (string.IsNullOrWhiteSpace(rightAccount))
                {
                    return 1;
                }

                const char AccountPartsSeparator = '-';

                // Example: "100-2" and "100-10" split into [100,2] and [100,10]; the second
                // segments compare numerically as 2 < 10, so "100-2" comes first, unlike a plain
                // string compare.
                var leftParts = leftAccount.Split(AccountPartsSeparator);
                var rightParts = rightAccount.Split(AccountPartsSeparator);
                var count = Math.Min(leftParts.Length, rightParts.Length);

                for (var i = 0; i < count; i++)
                {
                    var partComparison = CompareAccountPart(leftParts[i], rightParts[i]);
                    if (partComparison != 0)
                    {
                        return partComparison;
                    }
                }

                // When all shared segments match, the account with fewer segments sorts first:
                // "201" precedes "201-1".
                return leftParts.Length.CompareTo(rightParts.Length);
            }

            private static int CompareAccountPart(string leftPart, string rightPart)
            {
                // The non-short-circuit & runs both TryParse calls so both out values are
                // assigned. "01" and "1" compare equal as numbers. A non-numeric or
                // out-of-int-range segment switches to a case-insensitive ordinal compare, so "5"
                // comes before "A".
                var bothNumeric = int.TryParse(leftPart, out var leftNumber)
                    & int.TryParse(rightPart, out var rightNumber);

                return bothNumeric
                    ? leftNumber.CompareTo(rightNumber)
                    : string.Compare(leftPart, rightPart, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
