/*
 * Shows a card-index grid of account correspondence entries with a summary strip under it, holding
 * debit and credit totals for 4-, 5- and 6-prefixed account groups and their differences, for all
 * rows and for the selected rows. Parameters come from a modal dialog opened on load or from the
 * top plugin, and they reach the view model through SetParams, which reloads the grid. After each
 * load, Grid_AfterCollectionLoaded rebuilds the grid's Sum items if a filter was substituted,
 * shows or hides account groups by prefix, and calls SetColumns to copy values, widths and
 * positions into the strip. Selection changes recompute the selected sums into shared decimal
 * fields, which SetColumns then writes out. Handlers hooked in CardIndexView_Loaded are unhooked
 * in ClosingFrame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Tools;
using Sage.PL.Common.Wpf.Helpers;
using Sage.PL.Common.Wpf.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Sage.PL.Navigation.Interfaces;
using DevExpress.Data.Async.Helpers;
using System.Xml.Linq;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class AccountsCorrespondenceCardIndexView
    {
        private readonly IShellNavigator2 _shellNavigator2;
        private readonly IShowMessage _showMessageService;
        private readonly IControlsFactory _controlsFactory;
        /// <summary>
        /// Kept so that handlers can read and replace AccountsCorrespondenceParameters and reach
        /// TopPlugin after construction.
        /// </summary>
        public readonly AccountsCorrespondenceCardIndexViewModel _viewModel;

        /// <summary>
        /// Running sums for the current selection, one per summed field. Each selection change
        /// resets them to zero, then fills them from grid totals or by adding row by row, and
        /// SetColumns prints them in the "selected" row of the strip.
        /// </summary>
        private decimal _debitAmount4SelectedValue;
        private decimal _creditAmount4SelectedValue;
        private decimal _debitAmount5SelectedValue;
        private decimal _creditAmount5SelectedValue;
        private decimal _debitAmount6SelectedValue;
        private decimal _creditAmount6SelectedValue;
        private decimal _debitDifferenceSelectedValue;
        private decimal _creditDifferenceSelectedValue;
        /// <summary>
        /// Raised on every selection change. A running CalculateSummaryAsync compares it with the
        /// value it captured at its start and stops once they differ.
        /// </summary>
        private int _selectionVersion;

        /// <summary>
        /// These field names serve three uses: they key the grid's Sum total-summary items, they
        /// are looked up in each row's XML, and SetColumns matches them against
        /// GridColumn.FieldName to pick the text blocks to fill.
        /// </summary>
        private readonly string _debitAmount4 = "DebitAmount4";
        private readonly string _creditAmount4 = "CreditAmount4";
        private readonly string _debitAmount5 = "DebitAmount5";
        private readonly string _creditAmount5 = "CreditAmount5";
        private readonly string _debitAmount6 = "DebitAmount6";
        private readonly string _creditAmount6 = "CreditAmount6";
        private readonly string _debitDifference = "DebitDifference";
        private readonly string _creditDifference = "CreditDifference";

        private GridLayoutHelper _gridLayoutHelper;
        /// <summary>
        /// Set when the card index substitutes a grid filter. The next Grid_AfterCollectionLoaded
        /// clears the selection, rebuilds the total summaries and resets the flag.
        /// </summary>
        private bool _needToUpdateSummaries;

        public AccountsCorrespondenceCardIndexView(AccountsCorrespondenceCardIndexViewModel viewModel,
                                                   LayoutManagerViewModel layoutManagerViewModel,
                                                   ISettingsService settingsService,
                                                   ICardIndexIdentifiersRepository identifiersRepository,
                                                   ICommonLayoutSettingsService layoutSettingsService,
                                                   IShellNavigator shellNavigator,
                                                   IShowMessage showMessageService,
                                                   IUserSettingsService userSettingsService,
                                                   ISearchColumnFilter searchColumnFilter,
                                                   IControlsFactory controlsFactory,
                                                   IShellNavigator2 shellNavigator2)
            : base(viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();

            // Base initialization comes before CardIndexControl.Initialize, and both come after
            // InitializeComponent, because they work on controls created from XAML.
            Initialize(CardIndexControl, showMessageService);

            layoutManagerViewModel.IsFilterToggleSwitchVisible = true;
            CardIndexControl.EnableExportGridDataToExcelBySQL = true;

            var dataTemplatesResource = new ResourceDictionary
            {
                Source =
                    new Uri(
                        "pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml"),
            };
            CardIndexControl.Initialize(viewModel, layoutManagerViewModel, settingsService, identifiersRepository,
                layoutSettingsService, shellNavigator, dataTemplatesResource, showMessageService, userSettingsService,
                null, searchColumnFilter);

            _shellNavigator2 = shellNavigator2;
            _showMessageService = showMessageService;
            _controlsFactory = controlsFactory;

            // The parameter and difference-filter events are subscribed only when the top plugin
            // is this specific plugin view model; any other plugin leaves both buttons unwired
            // here.
            if (_viewModel.TopPlugin is AccountsCorrespondenceCardIndexTopPluginViewModel pluginViewModel)
            {
                pluginViewModel.OpenParametersRequested += TopPluginViewModel_OpenParametersRequested;
                pluginViewModel.ShowDocumentsWithDifferenceChanged +=
                    TopPluginViewModel_ShowDocumentsWithDifferenceChanged;
            }
        }

        /// <summary>
        /// Przycisk Parametry
        /// </summary>
        private void TopPluginViewModel_OpenParametersRequested(object sender, EventArgs e)
        {
            // Passing the current parameters pre-fills the dialog with the last choice. The
            // load-time call passes none.
            OpenParametersAccountsCorrespondenceView(_viewModel.AccountsCorrespondenceParameters);
        }

        /// <summary>
        /// Filtrowanie po różnicach
        /// </summary>
        private void TopPluginViewModel_ShowDocumentsWithDifferenceChanged(object sender,
            bool newValue)
        {
            var pageParametersView = _controlsFactory.Create<AccountsCorrespondenceParametersView>();
            var dateTo = DateTime.Parse(pageParametersView.AccountsCorrespondenceParametersViewModel.PeriodTo);
            // Only the difference flag is changed. It is stored as 1 or 0, and the rest of the
            // current parameters are sent back unchanged, so the grid reloads with the same
            // period, document types and accounts.
            _viewModel.AccountsCorrespondenceParameters.ShowDocumentsWithDifference = (short)(newValue ? 1 : 0);
            SetAccountsCorrespondenceParameters(new Dictionary<string, object>
                { { "Parameters", _viewModel.AccountsCorrespondenceParameters } });
        }

        private void CardIndexView_Loaded(object sender, RoutedEventArgs e)
        {
            // The summary strip stays hidden until the first data load has filled it;
            // Grid_AfterCollectionLoaded makes it visible again.
            SummaryGrd.Visibility = Visibility.Collapsed;
            SumLabelGrid.Visibility = Visibility.Collapsed;
            // The parameters dialog opens as soon as the view loads, because the grid has nothing
            // to show until parameters are set.
            OpenParametersAccountsCorrespondenceView();

            var grid = CardIndexGrid as CardIndexGridControl;
            var view = grid.View as CardIndexTableView;
            // Each subscription made here has a matching removal in ClosingFrame. A new one needs
            // both places.
            grid.AfterCollectionLoaded += Grid_AfterCollectionLoaded;
            grid.SelectionChanged += Grid_SelectionChangedAsync;

            CardIndexControl.GridSubstituteFilter += CardIndexControl_GridSubstituteFilter;

            _gridLayoutHelper = new GridLayoutHelper();
            _gridLayoutHelper.LayoutChanged += GridLayoutHelper_LayoutChanged;
            // The layout behavior raises LayoutChanged when grid columns change, so the strip's
            // widths and positions are recomputed through SetColumns.
            Interaction.GetBehaviors(grid).Add(_gridLayoutHelper);

            // First requires the table view to contain a ScrollViewer by the time Loaded fires.
            // Its horizontal scrolling drives the summary strip's scroll offset.
            LayoutTreeHelper.GetVisualChildren(view).OfType<ScrollViewer>().First().ScrollChanged += scrollViewer_ScrollChanged;

            CommonHostControl.HideInfoMessageCommand.Execute(0, sender as Control);
        }

        private void GridLayoutHelper_LayoutChanged(object sender, LayoutChangedEventArgs e)
        {
            // Layout changes can arrive before the grid is available. In that case there is
            // nothing to align.
            if (CardIndexGrid == null)
            {
                return;
            }

            var grid = CardIndexGrid as CardIndexGridControl;
            SetColumns(grid);
        }

        public override void ClosingFrame()
        {
            var grid = CardIndexGrid as CardIndexGridControl;
            var view = grid.View as CardIndexTableView;
            // Unhooks the same handlers, in the same order, that CardIndexView_Loaded attached,
            // including the scroll handler found through the same visual-tree search.
            grid.AfterCollectionLoaded -= Grid_AfterCollectionLoaded;
            grid.SelectionChanged -= Grid_SelectionChangedAsync;
            LayoutTreeHelper.GetVisualChildren(view).OfType<ScrollViewer>().First().ScrollChanged -= scrollViewer_ScrollChanged;
            _gridLayoutHelper.LayoutChanged -= GridLayoutHelper_LayoutChanged;
            base.ClosingFrame();
        }

        /// <summary>
        /// async void because it is an event handler. The strip text and columns are updated only
        /// after summing finishes, and other selection events may run while it awaits.
        /// </summary>
        private async void Grid_SelectionChangedAsync(object sender, GridSelectionChangedEventArgs e)
        {
            CommonHostControl.HideInfoMessageCommand.Execute(0, sender as Control);

            var grid = CardIndexGrid as CardIndexGridControl;
            // The version is bumped and the sums are zeroed before either branch runs.
            // CalculateSummaryAsync adds into these fields with +=, and any older run still in
            // progress will see the new version and stop.
            _selectionVersion++;
            _creditAmount4SelectedValue = decimal.Zero;
            _creditAmount5SelectedValue = decimal.Zero;
            _creditAmount6SelectedValue = decimal.Zero;
            _creditDifferenceSelectedValue = decimal.Zero;
            _debitAmount4SelectedValue = decimal.Zero;
            _debitAmount5SelectedValue = decimal.Zero;
            _debitAmount6SelectedValue = decimal.Zero;
            _debitDifferenceSelectedValue = decimal.Zero;
            var allItemsCount = grid.TotalRowsCount;
            var rowHandles = grid.GetSelectedRowHandles();
            // When every row is selected, the grid's own totals already equal the selected sums,
            // so no rows need fetching. For example, after Ctrl+A with 500 rows the handle count
            // is 500 and CalculateSummary is used. Any partial selection sums row by row.
            if (allItemsCount == rowHandles.Count())
            {
                CalculateSummary(grid);
            }
            else
            {
                await CalculateSummaryAsync(grid, rowHandles);
            }

            // The count shown comes from SelectedItemsCount, which is the grid's count and not the
            // number of rows summed.
            SumSelectedTxtblock.Text = $"Suma zaznaczonych ({grid.SelectedItemsCount})";
            SetColumns(grid);
        }

        /// <summary>
        /// Copies each Sum total into its selected-value field. A field with no matching summary
        /// item, or with a null value, gets zero; this happens, for example, before
        /// AddTotalSummaryToGrid has added the items.
        /// </summary>
        private void CalculateSummary(CardIndexGridControl grid)
        {
            var summaries = grid.TotalSummary.ToList();
            _creditAmount4SelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _creditAmount4));
            _creditAmount5SelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _creditAmount5));
            _creditAmount6SelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _creditAmount6));
            _debitAmount4SelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _debitAmount4));
            _debitAmount5SelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _debitAmount5));
            _debitAmount6SelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _debitAmount6));
            _creditDifferenceSelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _creditDifference));
            _debitDifferenceSelectedValue = ParseSummaryValue(grid, summaries.FirstOrDefault(x => x.FieldName == _debitDifference));
        }

        /// <summary>
        /// Converts one total-summary value to decimal. A missing item or null value gives zero,
        /// and a decimal is returned as is. Any other value is turned into text, its dots are
        /// changed to commas, and it is parsed with the current culture: "1234.56" becomes
        /// "1234,56", which reads as 1234.56 where the culture's decimal separator is a comma. Text
        /// that fails to parse gives zero.
        /// </summary>
        private static decimal ParseSummaryValue(CardIndexGridControl grid, GridSummaryItem summaryItem)
        {
            if (summaryItem == null)
            {
                return decimal.Zero;
            }

            var summaryValue = grid.GetTotalSummaryValue(summaryItem);
            if (summaryValue == null)
            {
                return decimal.Zero;
            }

            if (summaryValue is decimal)
            {
                return (decimal)summaryValue;
            }

            return decimal.TryParse(summaryValue.ToString().Replace(".", ","), out var result) ? result : decimal.Zero;
        }

        private async System.Threading.Tasks.Task CalculateSummaryAsync(CardIndexGridControl grid, IEnumerable<int> rowHandles)
        {
            // The captured version lets a newer selection change stop this loop between rows.
            var version = _selectionVersion;
            foreach (var rowHandle in rowHandles)
            {
                // A row already cached by the grid is taken synchronously, and only otherwise is
                // it fetched with GetRowAsync. Either way it must be a thread-safe proxy, since
                // its OriginalRow is what gets serialized below.
                var row = grid.GetRow(rowHandle) as ReadonlyThreadSafeProxyForObjectFromAnotherThread
                          ?? await grid.GetRowAsync(rowHandle) as ReadonlyThreadSafeProxyForObjectFromAnotherThread;
                // A newer selection change also ends this summing.
                if (row == null || version != _selectionVersion)
                {
                    return;
                }

                // Field values are read by local element name from the row's XML form rather than
                // from typed properties. The summed names match the field-name constants above.
                var dictionaryFromXml = ConvertXMlToDictionary(row.OriginalRow.ToXml());
                // Each value goes through the same dot-to-comma and current-culture parse as
                // ParseSummaryValue. A value that fails to parse adds zero instead of ending the
                // summing.
                _creditAmount4SelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_creditAmount4).Replace(".", ","), out var result1) ? result1 : decimal.Zero;
                _creditAmount5SelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_creditAmount5).Replace(".", ","), out var result2) ? result2 : decimal.Zero;
                _creditAmount6SelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_creditAmount6).Replace(".", ","), out var result3) ? result3 : decimal.Zero;
                _debitAmount4SelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_debitAmount4).Replace(".", ","), out var result4) ? result4 : decimal.Zero;
                _debitAmount5SelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_debitAmount5).Replace(".", ","), out var result5) ? result5 : decimal.Zero;
                _debitAmount6SelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_debitAmount6).Replace(".", ","), out var result6) ? result6 : decimal.Zero;
                _creditDifferenceSelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_creditDifference).Replace(".", ","), out var result7) ? result7 : decimal.Zero;
                _debitDifferenceSelectedValue += decimal.TryParse(dictionaryFromXml.GetValueOrDefault(_debitDifference).Replace(".", ","), out var result8) ? result8 : decimal.Zero;
            }
        }

        /// <summary>
        /// Rows and totals change after a filter substitution, so the summary rebuild waits for the
        /// next AfterCollectionLoaded rather than running here.
        /// </summary>
        private void CardIndexControl_GridSubstituteFilter(object sender, SubstituteFilterEventArgs e)
        {
            _needToUpdateSummaries = true;
        }

        /// <summary>
        /// Flattens the XML into leaf-element name/value pairs. Elements that have children are
        /// skipped, attributes are ignored, and namespaces are dropped through LocalName.
        /// </summary>
        private Dictionary<string, string> ConvertXMlToDictionary(string xml)
        {
            var xdoc = XDocument.Parse(xml);

            var dict = new Dictionary<string, string>();
            foreach (var element in xdoc.Descendants().Where(p => !p.HasElements))
            {
                var key = element.Name.LocalName;

                // Repeated leaf names get numbered suffixes starting from zero. Three <Amount>
                // leaves become "Amount", "Amount_0" and "Amount_1": the third tries "Amount",
                // then "Amount_0", and both are taken. A summed field is therefore read from its
                // first occurrence.
                var counter = 0;
                while (dict.ContainsKey(key))
                {
                    key = element.Name.LocalName + "_" + counter++;
                }

                dict.Add(key, element.Value);
            }

            return dict;
        }

        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only horizontal movement is mirrored, so the strip's columns stay under the grid
            // columns. Vertical scrolling does not move the strip.
            if (e.HorizontalChange != 0)
            {
                SummaryScrollViewver.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        private void Grid_AfterCollectionLoaded()
        {
            var grid = CardIndexGrid as CardIndexGridControl;
            var view = grid.View as CardIndexTableView;

            // Before any parameters have been accepted there are no account lists to test, so the
            // strip is left as it was, hidden on first load.
            if (_viewModel.AccountsCorrespondenceParameters == null)
            {
                return;
            }

            if (_needToUpdateSummaries)
            {
                // The selection is cleared and the total summaries are rebuilt between BeginUpdate
                // and EndUpdate, so the grid recalculates once. AddTotalSummaryToGrid adds nothing
                // while the collection is empty or items already exist.
                grid.UnselectAll();
                grid.SelectedItemsCount = 0;
                grid.TotalSummary.BeginUpdate();
                grid.TotalSummary.Clear();
                AddTotalSummaryToGrid(grid);
                grid.TotalSummary.EndUpdate();
                _needToUpdateSummaries = false;

                // As on a selection change, the selected sums are the rebuilt totals only when every
                // row is selected; after the clearing above, that is only so for an empty list.
                if (grid.TotalRowsCount == grid.GetSelectedRowHandles().Count())
                    CalculateSummary(grid);
            }

            // Account lists are comma-separated text. A group is shown when any source or target
            // entry starts with its digit. For example, source "401,550" with target "700" shows
            // the 4 and 5 groups and collapses the 6 group.
            var sourceAccounts = _viewModel.AccountsCorrespondenceParameters.SourceAccounts.Split(',');
            var targetAccounts = _viewModel.AccountsCorrespondenceParameters.TargetAccounts.Split(',');
            var has4Accounts = sourceAccounts.Any(x => x.StartsWith("4")) || targetAccounts.Any(x => x.StartsWith("4"));
            var has5Accounts = sourceAccounts.Any(x => x.StartsWith("5")) || targetAccounts.Any(x => x.StartsWith("5"));
            var has6Accounts = sourceAccounts.Any(x => x.StartsWith("6")) || targetAccounts.Any(x => x.StartsWith("6"));
            var fourVisibility = Visibility.Collapsed;
            var fiveVisibility = Visibility.Collapsed;
            var sixVisibility = Visibility.Collapsed;
            if (has4Accounts)
            {
                fourVisibility = Visibility.Visible;
            }

            if (has5Accounts)
            {
                fiveVisibility = Visibility.Visible;
            }

            if (has6Accounts)
            {
                sixVisibility = Visibility.Visible;
            }

            // SetColumns, called further down, sets these same elements again from each matching
            // grid column's Visible flag.
            DebitAmount4.Visibility = fourVisibility;
            DebitAmount4Label.Visibility = fourVisibility;
            DebitAmount4Selected.Visibility = fourVisibility;
            CreditAmount4.Visibility = fourVisibility;
            CreditAmount4Label.Visibility = fourVisibility;
            CreditAmount4Selected.Visibility = fourVisibility;
            Account4Label.Visibility = fourVisibility;
            DebitAmount5.Visibility = fiveVisibility;
            DebitAmount5Label.Visibility = fiveVisibility;
            DebitAmount5Selected.Visibility = fiveVisibility;
            CreditAmount5.Visibility = fiveVisibility;
            CreditAmount5Label.Visibility = fiveVisibility;
            CreditAmount5Selected.Visibility = fiveVisibility;
            Account5Label.Visibility = fiveVisibility;
            DebitAmount6.Visibility = sixVisibility;
            DebitAmount6Label.Visibility = sixVisibility;
            DebitAmount6Selected.Visibility = sixVisibility;
            CreditAmount6.Visibility = sixVisibility;
            CreditAmount6Label.Visibility = sixVisibility;
            CreditAmount6Selected.Visibility = sixVisibility;
            Account6Label.Visibility = sixVisibility;

            SetColumns(grid);
            // Adds the Sum items here too, for loads that did not pass through the rebuild above.
            // It does nothing once items exist.
            SetGridSummaryItems(grid);
            SumSelectedTxtblock.Text = $"Suma zaznaczonych ({grid.SelectedItemsCount})";
            SumAllTxtblock.Text = $"Suma wszystkich ({grid.TotalRowsCount})";
            // Row heights are copied only after the strip has been laid out, because
            // SetGridSummaryRows reads ActualHeight.
            SetGridSummaryRows();
            SummaryGrd.Visibility = Visibility.Visible;
            SumLabelGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Gives the label grid the same row heights as the summary grid, so labels line up with
        /// their total and selected rows. It runs only while the label grid has no rows, so heights
        /// are copied once.
        /// </summary>
        private void SetGridSummaryRows()
        {
            if (!SumLabelGrid.RowDefinitions.Any())
            {
                SumLabelGrid.RowDefinitions.Clear();
                foreach (RowDefinition row in SummaryGrd.RowDefinitions)
                {
                    SumLabelGrid.RowDefinitions.Add(new RowDefinition());
                    SumLabelGrid.RowDefinitions.Last().Height = new GridLength(row.ActualHeight);
                }
            }
        }

        /// <summary>
        /// Adds the Sum items only to a grid that has visible rows and no summary items yet,
        /// wrapped in an update block so the grid recalculates once.
        /// </summary>
        private void SetGridSummaryItems(CardIndexGridControl grid)
        {
            if (grid == null || grid.TotalSummary.Count > 0 || grid.VisibleRowCount == 0)
            {
                return;
            }

            grid.TotalSummary.BeginUpdate();
            AddTotalSummaryToGrid(grid);
            grid.TotalSummary.EndUpdate();
        }

        /// <summary>
        /// Registers one Sum total per summed field, eight in all. The guard makes repeated calls
        /// harmless and skips an empty grid, so an empty load adds nothing and a later load with
        /// rows adds them.
        /// </summary>
        private void AddTotalSummaryToGrid(CardIndexGridControl grid)
        {
            if (grid.VisibleRowCount == 0 || grid.TotalSummary.Count > 0)
            {
                return;
            }

            grid.TotalSummary.Add(SummaryItemType.Sum, _debitAmount4);
            grid.TotalSummary.Add(SummaryItemType.Sum, _creditAmount4);
            grid.TotalSummary.Add(SummaryItemType.Sum, _debitAmount5);
            grid.TotalSummary.Add(SummaryItemType.Sum, _creditAmount5);
            grid.TotalSummary.Add(SummaryItemType.Sum, _debitAmount6);
            grid.TotalSummary.Add(SummaryItemType.Sum, _creditAmount6);
            grid.TotalSummary.Add(SummaryItemType.Sum, _debitDifference);
            grid.TotalSummary.Add(SummaryItemType.Sum, _creditDifference);
        }

        /// <summary>
        /// Fills the strip from the grid. For each grid column it copies the width, reads the first
        /// total-summary value, and, when the field is one of the summed ones, places the total,
        /// selected and label blocks in the strip column under it and shows or hides them with the
        /// column. It shows the strip each time it runs.
        /// </summary>
        private void SetColumns(CardIndexGridControl grid)
        {
            SummaryGrd.Visibility = Visibility.Visible;
            SetGridSummaryRows();
            SumLabelGrid.Visibility = Visibility.Visible;
            foreach (GridColumn column in grid.Columns)
            {
                // Width is converted through text to a double. A grid column at visible index 3
                // sets strip column 2, so the strip has one column less in front than the grid.
                var parsetWidth = double.Parse(column.Width.ToString());
                SummaryGrd.ColumnDefinitions[column.ActualVisibleIndex - 1].Width = new GridLength(parsetWidth);
                var value = string.Empty;
                if (column != null)
                {
                    if (column?.TotalSummaries?.Any() == true)
                    {
                        if (column.TotalSummaries[0]?.Value != null)
                        {
                            // Totals are formatted with "N": two decimals and the current
                            // culture's group separator.
                            value = ((decimal) column?.TotalSummaries[0]?.Value).ToString("N");
                        }
                    }
                }

                // Exactly one branch runs per column. Columns with other field names only pass on
                // their width.
                if (column.FieldName == _debitAmount4)
                {
                    DebitAmount4Selected.Text = _debitAmount4SelectedValue.ToString("N");
                    DebitAmount4.Text = value;
                    DebitAmount4Selected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitAmount4.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitAmount4Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);

                    DebitAmount4.Text = value;
                    DebitAmount4Selected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitAmount4.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitAmount4Label.Visibility = !column.Visible ?  Visibility.Collapsed : Visibility.Visible;
                }
                else if (column.FieldName == _debitAmount5)
                {
                    DebitAmount5Selected.Text = _debitAmount5SelectedValue.ToString("N");
                    DebitAmount5.Text = value;
                    DebitAmount5Selected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitAmount5Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitAmount5.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);

                    DebitAmount5Selected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitAmount5.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitAmount5Label.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (column.FieldName == _debitAmount6)
                {
                    DebitAmount6Selected.Text = _debitAmount6SelectedValue.ToString("N");
                    DebitAmount6.Text = value;
                    DebitAmount6Selected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitAmount6.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitAmount6Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitAmount6Selected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitAmount6.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitAmount6Label.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (column.FieldName == _debitDifference)
                {
                    DebitDifferenceSelected.Text = _debitDifferenceSelectedValue.ToString("N");
                    DebitDifference.Text = value;
                    DebitDifference.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitDifferenceSelected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitDifferenceLabel.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    DebitDifferenceSelected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitDifference.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    DebitDifferenceLabel.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (column.FieldName == _creditAmount4)
                {
                    CreditAmount4Selected.Text = _creditAmount4SelectedValue.ToString("N");
                    CreditAmount4.Text = value;
                    CreditAmount4Selected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditAmount4.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditAmount4Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    Account4Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);

                    CreditAmount4Selected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditAmount4.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditAmount4Label.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    Account4Label.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (column.FieldName == _creditAmount5)
                {
                    CreditAmount5Selected.Text = _creditAmount5SelectedValue.ToString("N");
                    CreditAmount5.Text = value;
                    CreditAmount5Selected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditAmount5.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditAmount5Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    Account5Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditAmount5Selected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditAmount5.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditAmount5Label.Visibility = !column.Visible ?  Visibility.Collapsed : Visibility.Visible;
                    Account5Label.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (column.FieldName == _creditAmount6)
                {
                    CreditAmount6Selected.Text = _creditAmount6SelectedValue.ToString("N");
                    CreditAmount6.Text = value;
                    CreditAmount6Selected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditAmount6.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditAmount6Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    Account6Label.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);

                    CreditAmount6.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditAmount6Selected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditAmount6Label.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    Account6Label.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (column.FieldName == _creditDifference)
                {
                    CreditDifferenceSelected.Text = _creditDifferenceSelectedValue.ToString("N");
                    CreditDifference.Text = value;
                    CreditDifferenceSelected.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditDifference.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditDifferwenceLabel.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    AccountDiffLabel.SetValue(Grid.ColumnProperty, column.ActualVisibleIndex - 1);
                    CreditDifferenceSelected.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditDifference.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    CreditDifferwenceLabel.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                    AccountDiffLabel.Visibility = !column.Visible ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Opens the modal parameters dialog, pre-filled with the given parameters. On acceptance
        /// it updates the top plugin's captions, builds new parameters and sends them to the view
        /// model, which reloads the grid. Cancelling changes nothing, and any exception is shown to
        /// the user as an error message instead of propagating.
        /// </summary>
        public void OpenParametersAccountsCorrespondenceView(AccountsCorrespondenceParameters accountsCorrespondenceParameters = null)
        {
            try
            {
                var accountsCorrespondenceParametersView = _controlsFactory.Create<AccountsCorrespondenceParametersView>();
                var accountsCorrespondenceParametersViewModel =  accountsCorrespondenceParametersView.AccountsCorrespondenceParametersViewModel;
                // The dialog view model is configured before the dialog is shown. A null argument,
                // as passed from the load handler, is handed on as is.
                accountsCorrespondenceParametersViewModel.SetParameters(accountsCorrespondenceParameters);

                var openViewParams = new OpenViewParams
                {
                    Title = "Parametry",
                    WindowLayoutType = WindowLayoutType.Standard,
                    Size = new System.Windows.Size { Height = 350, Width = 450 },
                };

                if (_shellNavigator2.ShowDialog(accountsCorrespondenceParametersView, openViewParams) == true)
                {
                    // The cast has no check: accepting the dialog requires the top plugin to be
                    // the correspondence plugin, whose captions and difference flag are used
                    // below.
                    var pluginViewModel = _viewModel.TopPlugin as AccountsCorrespondenceCardIndexTopPluginViewModel;
                    pluginViewModel.SetParametresToTopMenu(accountsCorrespondenceParametersViewModel.PeriodFrom,
                        accountsCorrespondenceParametersViewModel.PeriodTo,
                        accountsCorrespondenceParametersViewModel.DocumentTypesSelectionText,
                        accountsCorrespondenceParametersViewModel
                            .FromAccountsCheckedText, accountsCorrespondenceParametersViewModel
                            .ToAccountsCheckedText);

                    // PeriodTo is moved to the last day of its month, so a PeriodTo in February of
                    // a non-leap year becomes day 28. PeriodFrom is kept as chosen. Both strings
                    // are parsed with the current culture.
                    var dateTo = DateTime.Parse(accountsCorrespondenceParametersViewModel.PeriodTo);

                    _viewModel.AccountsCorrespondenceParameters =
                        new AccountsCorrespondenceParameters
                        {
                            PeriodFrom =
                                DateTime.Parse(accountsCorrespondenceParametersViewModel.PeriodFrom),
                            PeriodTo = new DateTime(dateTo.Year, dateTo.Month,
                                DateTime.DaysInMonth(dateTo.Year, dateTo.Month)),
                            DocumentTypes = accountsCorrespondenceParametersViewModel.DocumentTypesSelection,
                            SourceAccounts =
                                accountsCorrespondenceParametersViewModel.FromAccountsCheckedText,
                            TargetAccounts =
                                accountsCorrespondenceParametersViewModel.ToAccountsCheckedText,
                            ShowDocumentsWithDifference = (short)(pluginViewModel.ShowDocumentsWithDifference ? 1 : 0),
                        };


                    // Sent under the "Parameters" key, the same key the difference toggle handler
                    // uses.
                    SetAccountsCorrespondenceParameters(new Dictionary<string, object> { { "Parameters", _viewModel.AccountsCorrespondenceParameters } });
                }
            }
            catch (Exception e)
            {
                _showMessageService.ShowError(e.GetMessage(500), null);
            }
        }

        /// <summary>
        /// Every parameter change goes through this single call to the view model.
        /// </summary>
        private void SetAccountsCorrespondenceParameters(Dictionary<string, object> parameters)
        {
            _viewModel.SetParams(parameters);
        }


        private void CardIndexControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (CardIndexGrid == null)
            {
                return;
            }

            // Both Key and SystemKey are tested, since with some modifier combinations WPF reports
            // the letter in SystemKey. Modifiers must be exactly Control, so Ctrl+Shift+A does not
            // match.
            if (e.SystemKey == System.Windows.Input.Key.A || e.Key == System.Windows.Input.Key.A)
            {
                if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
                {
                    (CardIndexGrid as CardIndexGridControl)?.SelectAll();
                    // Marked handled so the grid's own Ctrl+A handling does not run as well. The
                    // selection change then fires SelectionChanged, which takes the all-rows path
                    // through CalculateSummary.
                    e.Handled = true;
                    return;
                }
            }

            // Ctrl+O clears the selection. The resulting SelectionChanged sets the selected sums
            // to zero, or to the totals when the grid is empty.
            if (e.SystemKey == System.Windows.Input.Key.O || e.Key == System.Windows.Input.Key.O)
            {
                if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
                {
                    (CardIndexGrid as CardIndexGridControl)?.UnselectAll();
                    e.Handled = true;
                }
            }
        }
    }
}
