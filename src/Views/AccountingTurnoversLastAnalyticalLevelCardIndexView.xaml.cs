/*
 * Hosts a card-index grid of accounting turnover rows: the constructor wires the view model and
 * services into the shared CardIndexControl and tunes the grid. Once rows load, it adds sum totals
 * for eight amount columns and publishes them, with the row count, through the event aggregator
 * under the view's UniqueId; a filter change rebuilds the totals. Sorting by Account pulls the
 * Sort0 to Sort5 columns into the sort in Account's direction. Loaded refreshes a periods
 * dictionary in the memory repository, and ClosingFrame detaches grid handlers, releases the
 * instance number and filter parameters, and closes the parameters window.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static Sage.PL.Common.Controls.CommonHostControl;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using UserControl = System.Windows.Controls.UserControl;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for AccountingTurnoversLastAnalyticalLevelCardIndexView.xaml
    /// </summary>
    public partial class AccountingTurnoversLastAnalyticalLevelCardIndexView : CardIndexView, IClosingFrame, IUniqueElement
    {
        /// <summary>
        /// Stays zero until InstancesRegistry is assigned, since only that setter writes
        /// myInstanceNumber.
        /// </summary>
        public int InstanceNumber => myInstanceNumber;
        
        /// <summary>
        /// Proxies the CardIndexControl's id, so the view and its control always report the same
        /// value.
        /// </summary>
        public string UniqueId
        {
            get => CardIndexControl.UniqueId;
            set => CardIndexControl.UniqueId = value;
        }
        public CardIndexControl GetCardIndexControl()
        {
            return CardIndexControl;
        }
        private int myInstanceNumber;
        private IInstancesRegistry _instancesRegistry;
        /// <summary>
        /// Write-once: the first assignment stores the registry and takes the next number from
        /// Increment; any later assignment throws, so a view never holds two numbers. ClosingFrame
        /// hands the number back through Decrement.
        /// </summary>
        public IInstancesRegistry InstancesRegistry
        {
            set
            {
                if (_instancesRegistry == null)
                {
                    _instancesRegistry = value;
                    myInstanceNumber = _instancesRegistry.Increment();
                }
                else
                    throw new Exception("Rejestr instancji został już określony");
            }
        }
        /// <summary>
        /// Makes the initial sort layout in the StartSorting handler run only on the first sort
        /// event.
        /// </summary>
        private bool IsFirstOpen = true;

        private IEventAggregator _eventAggregator;
        private readonly IDateProvider _dateProvider;
        private readonly IPeriodRepository _periodRepository;
        private readonly IMemoryElementsRepository _memoryElementsRepository;

        /// <summary>
        /// Holds per-view filter parameters that ClosingFrame removes for this instance.
        /// </summary>
        private readonly IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager _filterManager;

        /// <summary>
        /// Kept so the filter popup handlers can toggle IsFilterChanging on the view model.
        /// </summary>
        private AccountingTurnoversLastAnalyticalLevelCardIndexViewModel _viewModel;


        /// <summary>
        /// Order matters: InitializeComponent must create CardIndexControl before its UniqueId is
        /// read, and the control must be initialized before grid parameters are set and grid events
        /// are subscribed.
        /// </summary>
        public AccountingTurnoversLastAnalyticalLevelCardIndexView(
            AccountingTurnoversLastAnalyticalLevelCardIndexViewModel viewModel,
            LayoutManagerViewModel layoutManagerViewModel,
            ISettingsService settingsService,
            ICardIndexIdentifiersRepository identifiersRepository,
            ICommonLayoutSettingsService layoutSettingsService,
            IShellNavigator shellNavigator,
            IShowMessage showMessageService,
            IEventAggregator eventAggregator,
            ISearchColumnFilter searchColumnFilter,
            IAccountingTurnoversLastAnalyticalLevelCardIndexRepository accountingTurnoversLastAnalyticalLevelCardIndexViewRepository,
            IDateProvider dateProvider,
            IPeriodRepository periodRepository,
            IMemoryElementsRepository memoryElementsRepository,
            IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager filterManager)
            : base(viewModel)
        {
            InitializeComponent();
            _dateProvider = dateProvider;
            _periodRepository = periodRepository;
            _memoryElementsRepository = memoryElementsRepository;
            _filterManager = filterManager;

            _viewModel = viewModel;

            // Reads the control's id and writes it to the view model, then back through the
            // UniqueId property, so view model, view and control share one id; published totals
            // are keyed by it.
            UniqueId = viewModel.UniqueId = CardIndexControl.UniqueId;

            base.Initialize(CardIndexControl, showMessageService);

            layoutManagerViewModel.IsFilterToggleSwitchVisible = true;
            // The user settings service, last-viewed repository and clipboard copier are passed as
            // null, so this card index runs without those features.
            CardIndexControl.Initialize(
                viewModel,
                layoutManagerViewModel,
                settingsService,
                identifiersRepository,
                layoutSettingsService,
                shellNavigator,
                new ResourceDictionary { Source = new Uri("pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml") },
                showMessageService,
                userSettingsService: null,
                cardLastViewedRepository: null,
                searchColumnFilter: searchColumnFilter,
                cardIndexClipboardCopier: null);


            // Exports write the default numeric value instead of null for empty cells, and include
            // only the selected rows.
            CardIndexControl.UseExportDefaultNumericValueInsteadOfNull = true;
            CardIndexControl.ExportSelectedRowsOnly = true;

            _eventAggregator = eventAggregator;

            // WPF can raise Loaded more than once, for instance when the view is re-added to the
            // visual tree, so the periods dictionary is rebuilt each time.
            Loaded += AccountingTurnoversLastAnalyticalLevelCardIndexView_Loaded;

            InitializeGridParameters();

            // Selection shortcuts and the sort handler exist only when the grid is a
            // CardIndexGridControl; otherwise _selectionHelper stays null.
            if(CardIndexGrid is CardIndexGridControl grid &&
               grid != null)
            {
                _selectionHelper = new CardIndexSelectionHelper(grid);

                grid.StartSorting += AccountingTurnoversLastAnalyticalLevelCardIndexGridControl_StartSorting;
            }
        }

        /// <summary>
        /// Ties sorting by Account to the Sort0 to Sort5 columns. For example, with Sort0 ascending
        /// in the sort and the user switching Account to descending, the orders differ, so Sort0
        /// through Sort5 are all set to descending.
        /// </summary>
        private void AccountingTurnoversLastAnalyticalLevelCardIndexGridControl_StartSorting(object sender, RoutedEventArgs e)
        {
            if (CardIndexGrid is CardIndexGridControl grid &&
              grid != null)
            {
                // First sort only: Sort0 to Sort5 get indexes 1 to 6 and Id gets 7, then Account
                // is placed at the end of the sort list, since SortInfo.Count as an index appends.
                if (IsFirstOpen)
                {
                    grid.Columns.GetColumnByFieldName("Sort0").SortIndex = 1;
                    grid.Columns.GetColumnByFieldName("Sort1").SortIndex = 2;
                    grid.Columns.GetColumnByFieldName("Sort2").SortIndex = 3;
                    grid.Columns.GetColumnByFieldName("Sort3").SortIndex = 4;
                    grid.Columns.GetColumnByFieldName("Sort4").SortIndex = 5;
                    grid.Columns.GetColumnByFieldName("Sort5").SortIndex = 6;
                    grid.Columns.GetColumnByFieldName("Id").SortIndex = 7;
                    grid.Columns.GetColumnByFieldName("Account").SortIndex = grid.SortInfo.Count;

                    IsFirstOpen = false;
                }

                // Nothing below runs unless Account is part of the sort.
                if (grid.SortInfo.Any(x => x.FieldName == "Account"))
                {
                    // With Sort0 already sorted, only the directions are synced, and only when
                    // Account's order differs from Sort0's; Id keeps its own order.
                    if (grid.SortInfo.Any(x => x.FieldName == "Sort0"))
                    {
                        if (!grid.Columns.GetColumnByFieldName("Account").SortOrder.Equals(grid.Columns.GetColumnByFieldName("Sort0").SortOrder))
                        {
                            grid.Columns.GetColumnByFieldName("Sort0").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort1").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort2").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort3").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort4").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort5").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                        }
                    }
                    else
                    {
                        // Sort0 is absent, so each of Sort0 to Sort5 is appended at the end of the
                        // sort list in Account's direction, and Account is then moved after them.
                        grid.Columns.GetColumnByFieldName("Sort0").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort0").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort1").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort1").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort2").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort2").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort3").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort3").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort4").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort4").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort5").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort5").SortOrder = grid.Columns.GetColumnByFieldName("Account").SortOrder;

                        grid.Columns.GetColumnByFieldName("Account").SortIndex = grid.SortInfo.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Row navigation, no total summary menu or filter editor, and a search panel opened only
        /// by hotkey. The three handlers subscribed here are the ones ClosingFrame detaches.
        /// </summary>
        private void InitializeGridParameters()
        {
            if(CardIndexGrid is CardIndexGridControl grid && grid != null)
            {
                grid.View.NavigationStyle = GridViewNavigationStyle.Row;
                grid.View.IsTotalSummaryMenuEnabled = false;
                grid.View.AllowFilterEditor = DefaultBoolean.False;
                grid.View.ShowSearchPanelMode = ShowSearchPanelMode.HotKey;

                grid.AfterCollectionLoaded += CardIndexGridControl_AfterCollectionLoaded;

                grid.FilterChanged += AccountingTurnoversLastAnalyticalLevelCardIndexView_FilterChanged;

                grid.View.ShowFilterPopup += View_ShowFilterPopup;
            }
        }

        /// <summary>
        /// Attaches PopupClosed each time a filter popup opens; PopupBaseEdit_PopupClosed detaches
        /// it, so one handler is attached per opening while IsFilterChanging stays true.
        /// </summary>
        private void View_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            e.PopupBaseEdit.PopupClosed += PopupBaseEdit_PopupClosed;
            _viewModel.IsFilterChanging = true;
        }

        /// <summary>
        /// Runs after each collection load: ensures summary items exist, then publishes their
        /// values.
        /// </summary>
        private void CardIndexGridControl_AfterCollectionLoaded()
        {
            var grid = CardIndexGrid as CardIndexGridControl;

            SetGridSummaryItems(grid);

            // Maps each summary field to its value as decimal; a null value from Convert.ToDecimal
            // becomes 0. Field names are unique because AddTotalSummaryToGrid adds each field once
            // and only into an empty collection. With no visible rows no items exist, so only
            // TotalRowsCount is sent.
            var totalSummary = grid
                .TotalSummary
                .Cast<GridSummaryItem>()
                .ToDictionary(
                item => item.FieldName,
                item => Convert.ToDecimal(grid.GetTotalSummaryValue(item)));

            // Stored beside the eight amount fields, none of which uses this key.
            totalSummary.Add("TotalRowsCount", Convert.ToDecimal(grid.TotalRowsCount));

            // Subscribers match the UniqueId to tell which card index these totals come from.
            _eventAggregator
                .GetEvent<PubSubEvent<UniqueColumnTotalSummaryChangedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>>>()
                .Publish(new UniqueColumnTotalSummaryChangedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>(UniqueId, totalSummary));
        }

        /// <summary>
        /// Builds the periods dictionary for the current year from the financial periods: each
        /// period yields a Shortcut in year-month order, such as yyyy-MM, and a Title in month-year
        /// order, such as MM-yyyy.
        /// </summary>
        private void AccountingTurnoversLastAnalyticalLevelCardIndexView_Loaded(object sender, RoutedEventArgs e)
        {
            short currentYear = _dateProvider.GetCurrentYearId();
            var periods = new ObservableCollection<DateTime>(_periodRepository.ReadFinancialPeriods(currentYear));

            List<DictionaryElement> dictionaryElements = new List<DictionaryElement>();
            foreach (var period in periods)
            {
                dictionaryElements.Add(new DictionaryElement()
                {
                    Shortcut = period.ToString("yyyy-MM"),
                    Title = period.ToString("MM-yyyy")
                });
            }

            // CreateOrUpdate replaces the entry under this key, so repeated Loaded events leave
            // one dictionary.
            _memoryElementsRepository.CreateOrUpdateDictionary("PeriodsDictionary", dictionaryElements);

            // Hides the info message, using the sender as the command target.
            HideInfoMessageCommand.Execute(0, sender as Control);
        }

        /// <summary>
        /// Adds the summary items at most once, and only after the grid shows rows; the
        /// Begin/EndUpdate pair applies all eight additions as one update.
        /// </summary>
        private void SetGridSummaryItems(CardIndexGridControl grid)
        {
            if (grid == null ||
                grid.TotalSummary.Count > 0 ||
                grid.VisibleRowCount == 0)
            {
                return;
            }

            grid.TotalSummary.BeginUpdate();
            AddTotalSummaryToGrid(grid);
            grid.TotalSummary.EndUpdate();
        }

        /// <summary>
        /// Repeats the guard because the FilterChanged handler calls it directly after Clear. If no
        /// rows are visible at that moment, totals stay empty until SetGridSummaryItems adds them
        /// on a later load.
        /// </summary>
        private void AddTotalSummaryToGrid(CardIndexGridControl grid)
        {
            if (grid.VisibleRowCount == 0 || grid.TotalSummary.Count > 0)
            {
                return;
            }

            // Each item is a Sum over one amount column; the published totals use these field
            // names as keys.
            grid.TotalSummary.Add(SummaryItemType.Sum, "BODebitAmount");
            grid.TotalSummary.Add(SummaryItemType.Sum, "BOCreditAmount");
            grid.TotalSummary.Add(SummaryItemType.Sum, "DebitAmount");
            grid.TotalSummary.Add(SummaryItemType.Sum, "CreditAmount");
            grid.TotalSummary.Add(SummaryItemType.Sum, "AccumulatedDebit");
            grid.TotalSummary.Add(SummaryItemType.Sum, "AccumulatedCredit");
            grid.TotalSummary.Add(SummaryItemType.Sum, "BalanceDebit");
            grid.TotalSummary.Add(SummaryItemType.Sum, "BalanceCredit");
        }

        /// <summary>
        /// Restores the selection, then rebuilds the totals from scratch inside one update, so
        /// summary values follow the filtered rows.
        /// </summary>
        private void AccountingTurnoversLastAnalyticalLevelCardIndexView_FilterChanged(object sender, RoutedEventArgs e)
        {
            if(CardIndexGrid is CardIndexGridControl grid &&
               grid != null)
            {
                grid.SelectionStrategy.RestoreSelectedItems();

                grid.TotalSummary.BeginUpdate();
                grid.TotalSummary.Clear();

                AddTotalSummaryToGrid(grid);

                grid.TotalSummary.EndUpdate();
            }   
        }

        /// <summary>
        /// Created in the constructor only when the grid is a CardIndexGridControl.
        /// </summary>
        private CardIndexSelectionHelper _selectionHelper;

        /// <summary>
        /// Modifiers must equal Control exactly, so Ctrl+Shift+A does not match. Ctrl+O reverses
        /// the selection only when at least one row is selected; otherwise it reaches the base
        /// handler. Ctrl+A always selects all through the helper. Both are marked handled, even
        /// when the helper is null, so neither reaches the base handler.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control &&
                e.Key == Key.O &&
                CardIndexGrid.SelectedRowsCount > 0)
            {
                _selectionHelper?.ReverseSelection();

                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.A)
            {
                _selectionHelper?.SelectAll();

                e.Handled = true;
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Ends the filter-changing state and detaches itself, so the next popup opening attaches a
        /// fresh handler.
        /// </summary>
        private void PopupBaseEdit_PopupClosed(object sender, ClosePopupEventArgs e)
        {
            _viewModel.IsFilterChanging = false;

            var popupEdit = sender as PopupBaseEdit;
            if (popupEdit != null)
            {
                popupEdit.PopupClosed -= PopupBaseEdit_PopupClosed;
            }
        }

        /// <summary>
        /// Detaches the three grid handlers added in InitializeGridParameters, then gives back the
        /// instance number, drops this view's filter parameters and closes the first open window
        /// with the parameters name, before running the base close.
        /// </summary>
        public override void ClosingFrame()
        {
            if (CardIndexGrid is CardIndexGridControl grid &&
                grid != null)
            {
                grid.AfterCollectionLoaded -= CardIndexGridControl_AfterCollectionLoaded;
                grid.FilterChanged -= AccountingTurnoversLastAnalyticalLevelCardIndexView_FilterChanged;
                grid.View.ShowFilterPopup -= View_ShowFilterPopup;
            }

            // Does nothing when no registry was assigned.
            _instancesRegistry?.Decrement(myInstanceNumber);

            _filterManager.RemoveParametersFor(this);

            var param = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.Name == "AccountingTurnoversLastAnalyticalLevelParameters");
            if(param != null)
                param.Close();

            base.ClosingFrame();
        }
    }
}
