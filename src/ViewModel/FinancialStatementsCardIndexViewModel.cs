/*
 * Builds a tree-list view of a financial statement. Parameters come from an open-parameter bag or
 * a parameters-changed event. The service's rows are walked on a background thread into a tree of
 * items, each with one amount per reporting period, plus matching column headers. LoadDataAsync
 * and RefreshDataAsync serialize loads through a single-permit semaphore, run LoadDataInternal via
 * Task.Run and push TreeItems, Columns and grid events back through the UI dispatcher. A chain of
 * level methods creates an item for the service's current row, advances the cursor and recurses
 * while the row's position counters place the next row deeper. Dispose detaches handlers and sets
 * a stop flag that ends loading between statement sides.
 */
#region Usings

using DevExpress.Xpf.Grid.TreeList;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Interfaces;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

#endregion Usings

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    /// <summary>
    /// ViewModel kartoteki sprawozdań finansowych
    /// </summary>
    public class FinancialStatementsCardIndexViewModel : BindableBase, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Keyed values passed in when the view is opened; the "Parameters" entry is what
        /// InitializeAsync reads, and OnParametersSetAsync writes it back so a later initialization
        /// sees the newest parameters.
        /// </summary>
        private readonly Dictionary<string, object> _openParams = [];

        #endregion Private Fields

        #region Private Properties

        private readonly IEventAggregator _eventAggregator;
        private readonly IBRWInfoInterface _brwInfoService;
        private readonly IPeriodRepository _periodRepository;
        private readonly IDateProvider _dateProvider;
        private readonly IShowMessage _showMessage;
        private readonly IFinancialStatementUnboundDataHandler _columnService;
        private readonly IFinancialStatementParametersUIService _dialogUIService;

        /// <summary>
        /// Single-permit gate shared by LoadDataAsync and RefreshDataAsync, so only one of them
        /// builds the tree at a time.
        /// </summary>
        private readonly SemaphoreSlim _loadDataSemaphore;
        /// <summary>
        /// How long a load waits for the gate; if it is still held after 30 seconds the load
        /// returns without doing anything and without a message.
        /// </summary>
        private readonly TimeSpan _semaphoreWaitingTime;

        /// <summary>
        /// Starts empty so the view binds to a collection before any data is loaded;
        /// LoadDataInternal replaces it with a new collection instead of filling it.
        /// </summary>
        private ObservableCollection<FinancialStatementTreeItem> _treeItems = [];
        private ObservableCollection<FinancialStatementColumn> _columns;
        private ObservableCollection<object> _contextMenuItemsSource = [];

        private FinancialStatementsCardIndexTopPluginViewModel _topPlugin;

        /// <summary>
        /// ShowWaitIndicator and IsRefreshing are raised and cleared around each load, and cleared
        /// in finally blocks so they drop even when loading throws.
        /// </summary>
        private bool _showWaitIndicator;
        private bool _isRefreshing;
        /// <summary>
        /// Set only by Dispose; the statement-side loaders check it before starting each side, so a
        /// load in progress stops at the next side rather than mid-side.
        /// </summary>
        private bool _stopImmediately;

        private string _selectedYearname;

        private const int _constituentAccounts = 1;
        /// <summary>
        /// Source of tree item Ids; LoadDataInternal resets it to 1 and CreateTreeItem increments
        /// it, so Ids run 1, 2, 3… in creation order within one load.
        /// </summary>
        private int _itemIdCounter;

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Replaced whole on the UI thread after each load; the setter raises change notification
        /// so the grid rebinds.
        /// </summary>
        public ObservableCollection<FinancialStatementTreeItem> TreeItems
        {
            get => _treeItems;
            set => SetProperty(ref _treeItems, value);
        }

        /// <summary>
        /// Stays null until GenerateColumns first runs, which is why LoadDataInternal clears it
        /// with a null check.
        /// </summary>
        public ObservableCollection<FinancialStatementColumn> Columns
        {
            get => _columns;
            set => SetProperty(ref _columns, value);
        }

        public FinancialStatementsCardIndexTopPluginViewModel TopPlugin
        {
            get => _topPlugin;
            set
            {
                // Handlers are attached only when SetProperty reports a real change, so assigning
                // the same plugin twice does not double-subscribe; Dispose detaches them from
                // whichever plugin is held at that time.
                if (SetProperty(ref _topPlugin, value))
                {
                    _topPlugin.OpenParametersRequested += OnOpenParametersRequested;
                    _topPlugin.RefreshDataRequested += OnRefreshDataRequested;
                }
            }
        }

        /// <summary>
        /// Set from the current financial year's name during a load, after the year and first
        /// layout are confirmed.
        /// </summary>
        public string SelectedYearName
        {
            get => _selectedYearname;
            private set => SetProperty(ref _selectedYearname, value);
        }

        public FinancialStatementsParameters FinancialStatementsParameters { get; set; }

        public bool ShowWaitIndicator
        {
            get => _showWaitIndicator;
            set => SetProperty(ref _showWaitIndicator, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set => SetProperty(ref _isRefreshing, value);
        }

        public ObservableCollection<object> ContextMenuItemsSource
        {
            get => _contextMenuItemsSource;
            set => SetProperty(ref _contextMenuItemsSource, value);
        }

        public ICommand OpenParametersCommand { get; private set; }

        #endregion Public Properties

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="brwInfoService">Serwis do analizy</param>
        /// <param name="periodRepository">Repozytorium okresów</param>
        /// <param name="dateProvider">Provider dat</param>
        /// <param name="showMessage">Service komunikatów</param>
        /// <param name="columnService">Service uzupełniający kolumny niezwiązane z DataSource</param>
        /// <param name="dialogUIService">UI serwis wyświetlający widok z okienkiem parametrów</param>
        /// <param name="eventAggregator">Kanał do publikowania zdarzeń</param>
        /// <param name="topPlugionViewModel">Plugin do menu u góry okna</param>
        /// <exception cref="ArgumentNullException">Jeśli jakikolwiek parametr jest null</exception>
        public FinancialStatementsCardIndexViewModel(
            IBRWInfoInterface brwInfoService,
            IPeriodRepository periodRepository,
            IDateProvider dateProvider,
            IShowMessage showMessage,
            IFinancialStatementUnboundDataHandler columnService,
            IFinancialStatementParametersUIService dialogUIService,
            IEventAggregator eventAggregator,
            FinancialStatementsCardIndexTopPluginViewModel topPlugionViewModel)
        {
            // Every dependency is required; a null one fails construction at once rather than at
            // first use.
            _brwInfoService = brwInfoService ?? throw new ArgumentNullException(nameof(brwInfoService));
            _periodRepository = periodRepository ?? throw new ArgumentNullException(nameof(periodRepository));
            _dateProvider = dateProvider ?? throw new ArgumentNullException(nameof(dateProvider));
            _showMessage = showMessage ?? throw new ArgumentNullException(nameof(showMessage));
            _columnService = columnService ?? throw new ArgumentNullException(nameof(columnService));
            _dialogUIService = dialogUIService ?? throw new ArgumentNullException(nameof(dialogUIService));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // TopPlugin must be assigned before SubscribeToEvents, which hooks its
            // DataDisplayModeChanged event; the property setter also attaches the open-parameters
            // and refresh handlers.
            TopPlugin = topPlugionViewModel ?? throw new ArgumentNullException(nameof(topPlugionViewModel));

            // Initial and maximum count of 1 make the semaphore a mutual-exclusion lock usable
            // with await.
            _loadDataSemaphore = new SemaphoreSlim(1, 1);
            _semaphoreWaitingTime = TimeSpan.FromSeconds(30);
            _stopImmediately = false;

            InitializeCommands();
            SubscribeToEvents();
        }


        /// <summary>
        /// Inicjalizuje dane asynchronicznie
        /// </summary>
        public async Task InitializeAsync()
        {
            try
            {
                ShowWaitIndicator = true;

                // When no parameters were stored under "Parameters", nothing is loaded and the
                // view stays empty until parameters arrive through the event.
                FinancialStatementsParameters parameters = GetOpenParam("Parameters") as FinancialStatementsParameters;

                if (parameters != null)
                {
                    FinancialStatementsParameters = parameters;

                    // LoadDataAsync manages the wait indicator itself; the finally below clears it
                    // again, which also covers the path where no load ran.
                    await LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                _showMessage.ShowError("Błąd podczas inicjalizacji: " + ex.Message, null);
            }
            finally
            {
                ShowWaitIndicator = false;
            }
        }

        public void ShowParametersWindow()
        {
            // With no parameters yet, the dialog is opened on a fresh default instance; its result
            // is not read here, and new parameters reach this class only through the
            // ParametersChangedEvent subscription.
            FinancialStatementsParameters currentParams = FinancialStatementsParameters ?? new FinancialStatementsParameters();

            try
            {
                _dialogUIService.ShowParametersWindow(currentParams);
            }
            catch (Exception ex)
            {
                _showMessage.ShowError("Błąd podczas otwierania parametrów: " + ex.Message, null);
            }
        }

        /// <summary>
        /// Odświeża dane asynchronicznie
        /// </summary>
        /// <returns>Task</returns>
        public async Task RefreshDataAsync()
        {
            // A timed-out wait returns early and skips the finally block, so Release is only
            // reached by a caller that actually holds the permit.
            if (!await _loadDataSemaphore.WaitAsync(_semaphoreWaitingTime))
                return;

            try
            {
                ShowWaitIndicator = true;
                IsRefreshing = true;

                // This return still runs the finally block, which clears the flags and releases
                // the semaphore.
                if (FinancialStatementsParameters is null)
                {
                    return;
                }

                // The tree is built on a thread-pool thread so the UI stays responsive;
                // LoadDataInternal marshals its own UI updates back to the dispatcher.
                await Task.Run(() =>
                {
                    LoadDataInternal();
                });

                // Dispatcher.Invoke is synchronous, and LoadDataInternal has already published
                // GenerateColumns through it, so subscribers get GenerateColumns before
                // RefreshTreeList; RefreshTreeList is published even when the load returned early
                // without data.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _eventAggregator.GetEvent<PubSubEvent<FinancialStatementAction>>()
                        .Publish(FinancialStatementAction.RefreshTreeList);
                });
            }
            catch (Exception ex)
            {
                _showMessage.ShowError("Błąd podczas odświeżania danych: " + ex.Message, null);
            }
            finally
            {
                IsRefreshing = false;
                ShowWaitIndicator = false;
                _loadDataSemaphore.Release();
            }
        }

        /// <summary>
        /// Called by the grid for unbound columns; a null node or content that is not a
        /// FinancialStatementTreeItem is ignored and the cell is left to the grid.
        /// </summary>
        public void HandleColumnData(TreeListUnboundColumnDataEventArgs e)
        {
            FinancialStatementTreeItem item = e.Node?.Content as FinancialStatementTreeItem;
            if (item != null)
            {
                _columnService.HandleColumnData(e, item);
            }
        }

        /// <summary>
        /// Ładuje dane asynchronicznie
        /// </summary>
        /// <returns>Task</returns>
        public async Task LoadDataAsync()
        {
            // Same gate and timeout as RefreshDataAsync; when the wait times out the load is
            // skipped silently.
            if (!await _loadDataSemaphore.WaitAsync(_semaphoreWaitingTime))
            {
                return;
            }

            try
            {
                ShowWaitIndicator = true;

                await Task.Run(() =>
                {
                    LoadDataInternal();
                });
            }
            catch (Exception ex)
            {
                _showMessage.ShowError("Błąd podczas ładowania danych: " + ex.Message, null);
            }
            finally
            {
                ShowWaitIndicator = false;
                _loadDataSemaphore.Release();
            }
        }

        /// <summary>
        /// Ładuje dane synchronicznie
        /// </summary>
        public void LoadData()
        {
            // Runs the build on the caller's thread and without the semaphore that the async
            // variants take.
            LoadDataInternal();
        }

        /// <summary>
        /// Must run on the UI thread because it assigns the bound Columns property;
        /// LoadDataInternal calls it inside its dispatcher block.
        /// </summary>
        public void GenerateColumns()
        {
            ObservableCollection<FinancialStatementColumn> columns = [];

            (FinancialYear year, List<DateTime> periods) = GetFinancialYearAndPeriods();
            // With no current year or no month periods, Columns is left as it was;
            // LoadDataInternal has already cleared it before calling here.
            if (!ValidateYearAndPeriods(year, periods))
            {
                return;
            }

            (int periodsCount, _) = CalculateNumberOfPeriods(periods.Count);

            // Only the first periodsCount month dates are used. For example, quarters over 12
            // months give 4 columns headed "Kwartał I <year>" to "Kwartał IV <year>". In those
            // modes the month date is not used in the header.
            for (int i = 0; i < periodsCount; i++)
            {
                DateTime periodDate = periods[i];
                string columnName = GetColumnName(periodDate, year, i + 1);
                // Field names are numbered from zero, like positions in each item's Amounts array,
                // while the header uses the one-based position i + 1.
                columns.Add(new FinancialStatementColumn() { FieldName = string.Format("Amount{0}", i), Header = columnName ?? "" });
            }

            Columns = columns;
        }

        public void SetOpenParam(string key, object value)
        {
            // An existing key is overwritten and a new one added; a null key makes the dictionary
            // throw ArgumentNullException.
            if (_openParams.ContainsKey(key))
            {
                _openParams[key] = value;
            }
            else
            {
                _openParams.Add(key, value);
            }
        }

        public object GetOpenParam(string key)
        {
            // A missing key yields null rather than an exception, which InitializeAsync relies on.
            return _openParams.TryGetValue(key, out var value) ? value : null;
        }

        #region Private Methods

        private void SubscribeToEvents()
        {
            // Parameters confirmed elsewhere arrive through this Prism event; the handler stores
            // them and triggers a refresh.
            _eventAggregator
                .GetEvent<PubSubEvent<ParametersChangedEvent<FinancialStatementsParameters>>>()
                .Subscribe(OnParametersSetAsync);

            TopPlugin.DataDisplayModeChanged += OnDisplayModeChangedAsync;
        }

        private void UnsubsrcibeEvents()
        {
            // Must be given the same delegate targets used in SubscribeToEvents so Prism and the
            // plugin event can match and remove them.
            _eventAggregator
                .GetEvent<PubSubEvent<ParametersChangedEvent<FinancialStatementsParameters>>>()
                .Unsubscribe(OnParametersSetAsync);

            TopPlugin.DataDisplayModeChanged -= OnDisplayModeChangedAsync;
        }

        /// <summary>
        /// Async void because it is an event callback; RefreshDataAsync catches its own exceptions
        /// and shows them, so failures there do not escape this handler.
        /// </summary>
        private async void OnParametersSetAsync(ParametersChangedEvent<FinancialStatementsParameters> @event)
        {
            // An event without parameters is ignored, leaving the current parameters and data
            // unchanged.
            if (@event.Parameters is null)
                return;

            FinancialStatementsParameters = @event.Parameters;
            // Updates the top menu texts and stores the parameters under "Parameters" before
            // reloading, so the menu shows the new choice while data is being read.
            UpdateParametersAfterDialog(FinancialStatementsParameters);

            await RefreshDataAsync();
        }

        /// <summary>
        /// Only a refresh is needed because the display mode is read from TopPlugin inside
        /// CalculateAmountsForTreeItem while amounts are computed.
        /// </summary>
        private async void OnDisplayModeChangedAsync(object sender, FinancialStatementsDisplayMode displayMode)
        {
            // Przeliczamy dane i aktualizujemy nagłówki kolumn
            await RefreshDataAsync();
        }

        private void OnOpenParametersRequested(object sender, EventArgs e)
        {
            ShowParametersWindow();
        }

        /// <summary>
        /// Async void handler for the plugin's refresh request; errors are handled inside
        /// RefreshDataAsync.
        /// </summary>
        private async void OnRefreshDataRequested(object sender, EventArgs e)
        {
            await RefreshDataAsync();
        }

        private void UpdateParametersAfterDialog(FinancialStatementsParameters parameters)
        {
            if (parameters is null)
                return;

            UpdateTopPluginDisplay(parameters);

            // Stores the FinancialStatementsParameters property, which in the one call shown is
            // the same object as the parameters argument.
            SetOpenParam("Parameters", FinancialStatementsParameters);
        }

        private void UpdateTopPluginDisplay(FinancialStatementsParameters parameters)
        {
            var viewModel = TopPlugin;
            if (viewModel is null)
                return;

            // Pobierz tekst okresu
            string strPeriodText = GetPeriodText(parameters);

            // Pobierz tekst typu sprawozdania
            string strTypeText = GetAccountingArrangementText(parameters);

            // The top menu gets the arrangement name, the buffer flag and the period wording, each
            // falling back to "Nie wybrano" when missing.
            viewModel.SetParametersToTopMenu(strTypeText, parameters.WithBuffer, strPeriodText);
        }

        private static string GetPeriodText(FinancialStatementsParameters parameters)
        {
            // Flags are checked in the order month, quarter, half-year, year; if several are set
            // the first one wins.
            if (parameters.CalculateEndOfMonth)
                return "miesiąc";
            if (parameters.CalculateEndOfQuarter)
                return "kwartał";

            if (parameters.CalculateEndOfHalfYear)
                return "półrocze";

            if (parameters.CalculateEndOfYear)
                return "rok obrotowy";

            return "Nie wybrano";
        }

        private static string GetAccountingArrangementText(FinancialStatementsParameters parameters)
        {
            // A null parameters object or a missing arrangement both give "Nie wybrano".
            return parameters?.AccountingArrangement != null ? parameters.AccountingArrangement.Name : "Nie wybrano";
        }

        private (FinancialYear year, List<DateTime> periods) GetFinancialYearAndPeriods()
        {
            // A missing current year yields a pair of nulls, which ValidateYearAndPeriods rejects.
            FinancialYear year = _periodRepository.ReadCurrentFinancialYear();
            if (year is null)
            {
                return (null, null);
            }

            List<DateTime> periods = _periodRepository.ReadMonthPeriodsForFinancialYear(year.Id);
            DateTime currentPostingDate = _dateProvider.GetCurrentPostingDate();
            // Months after the posting date are dropped only when that date falls inside the year;
            // for a past or future year every month period is kept. This makes the column count
            // follow how far the year has been posted.
            if (currentPostingDate >= year.BeginDate && currentPostingDate <= year.EndDate)
            {
                periods = periods.Where(p => p <= currentPostingDate).ToList();
            }

            return (year, periods);
        }

        private static bool ValidateYearAndPeriods(FinancialYear year, List<DateTime> periods)
        {
            // A year with an empty period list also fails, so every later step can assume at least
            // one period.
            return year is not null && periods is not null && periods.Any();
        }

        /// <summary>
        /// Runs on a background thread when called through Task.Run. It reads the statement from
        /// the service, builds a new item collection, then swaps it into the view on the UI thread.
        /// </summary>
        private void LoadDataInternal()
        {
            (FinancialYear year, List<DateTime> periods) = GetFinancialYearAndPeriods();
            if (!ValidateYearAndPeriods(year, periods))
            {
                return;
            }

            // Inicjalizuj BRW
            _brwInfoService.Initialize();

            // Załaduj pierwszy układ
            if (!_brwInfoService.PierwszyUklad())
            {
                return;
            }

            // Raises change notification from a background thread when called through Task.Run.
            SelectedYearName = year.Name;

            ObservableCollection<FinancialStatementTreeItem> items = [];
            // Resetting here makes each load start its Ids at 1, independent of earlier loads.
            _itemIdCounter = 1;

            // Uruchom proces generowania sprawozdania
            LoadFinancialStatement(items, year, periods.Count);

            // Zakończ pracę z BRW
            _brwInfoService.Deinitialize();

            // Aktualizuj UI w wątku UI
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Old columns are cleared before the new tree is bound, and GenerateColumns then
                // assigns a fresh collection.
                Columns?.Clear();
                TreeItems = items;

                // Generuj kolumny
                GenerateColumns();

                // Publikuj zdarzenie o zakończeniu ładowania danych
                _eventAggregator.GetEvent<PubSubEvent<FinancialStatementAction>>()
                    .Publish(FinancialStatementAction.GenerateColumns);
            });
        }

        private void LoadFinancialStatement(ObservableCollection<FinancialStatementTreeItem> items, FinancialYear currentYearId, int periodsCount)
        {
            // Without parameters or an arrangement nothing is added, so the view shows an empty
            // tree with columns still generated.
            if (FinancialStatementsParameters is null)
            {
                return;
            }

            if (FinancialStatementsParameters.AccountingArrangement is null)
            {
                return;
            }

            // Ustaw parametry układu
            _brwInfoService.Ustaw(
                FinancialStatementsParameters.AccountingArrangement.Type,
                FinancialStatementsParameters.AccountingArrangement.Name);

            // Ustaw datę
            _brwInfoService.SetOkres(currentYearId.EndDate);

            // Bilans
            if (FinancialStatementsParameters.AccountingArrangement.Type == AccountingArrangementType.balance)
            {
                LoadBalanceSheet(items, periodsCount);
            }
            else
            // Pozostałe sprawozdania (zysków i strat itp.)
            {
                LoadProfitAndLossStatement(items, periodsCount);
            }
        }

        private void LoadBalanceSheet(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            // Flagi dla bilansu
            _brwInfoService.Flagi = 262144;
            _brwInfoService.Flagi += 1;
            _brwInfoService.Flagi += FinancialStatementsParameters.WithBuffer ? 2 : 0;

            // Oblicz aktywa
            LoadAssetsData(items, periodsCount);

            // Oblicz pasywa
            LoadLiabilitiesData(items, periodsCount);
        }

        private void LoadAssetsData(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            if (_stopImmediately)
            {
                return;
            }

            // Ustaw stronę BRW (aktywa)
            _brwInfoService.Strona = _BRWStrona.brwsAktywa;
            // Oblicz runs after the side is set, so the rows read next belong to that side; each
            // created item records the side in BRWStrona.
            _brwInfoService.Oblicz();

            LoadTreeItems(items, periodsCount);
        }

        private void LoadLiabilitiesData(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            if (_stopImmediately)
            {
                return;
            }

            // Ustaw stronę BRW (pasywa)
            _brwInfoService.Strona = _BRWStrona.brwsPasywa;
            _brwInfoService.Oblicz();

            LoadTreeItems(items, periodsCount);
        }

        private void LoadProfitAndLossStatement(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            // Flagi dla rachunku wyników
            _brwInfoService.Flagi = 262144;
            _brwInfoService.Flagi += 16;
            _brwInfoService.Flagi += FinancialStatementsParameters.WithBuffer ? 2 : 0;

            LoadLossData(items, periodsCount);
        }

        private void LoadLossData(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            if (_stopImmediately)
            {
                return;
            }

            // Ustaw stronę BRW (straty)
            _brwInfoService.Strona = _BRWStrona.brwsStraty;
            _brwInfoService.Oblicz();

            LoadTreeItems(items, periodsCount);
        }

        private void LoadTreeItems(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            // Sprawdza brw.TypUkladu <> brwtuBilans_RZiS i wtedy uruchamia odczyt ProcessRootLevelForProfitAndLoss, w przeciwnym przypadku ProcessRootLevelForBilans
            if (_brwInfoService.Pierwsza(default(_BRWStrona)))
            {
                ProcessRootLevel(items, periodsCount);
            }
        }

        /// <summary>
        /// Reads the service's current row, so it must be called while the cursor is on the row the
        /// item represents. ParentId is null in every call shown; the hierarchy is held in Children
        /// instead.
        /// </summary>
        private FinancialStatementTreeItem CreateTreeItem(int periodsCount, int level, string parentId = null)
        {
            // At level 0 or below the name is the description alone, empty when it is null. Deeper
            // levels use "symbol description", prefixed with "* " when PozWTym equals 1.
            FinancialStatementTreeItem topItem = new()
            {
                Id = _itemIdCounter.ToString(),
                ParentId = parentId,
                Name = (level <= 0 ? _brwInfoService.Opis ?? "" :
                        (_brwInfoService.PozWTym == 1 ? "* " + _brwInfoService.Symbol + " " + _brwInfoService.Opis : _brwInfoService.Symbol + " " + _brwInfoService.Opis)),
                Amounts = new decimal[periodsCount],
                Children = [],
                IsSelected = false,
                BRWStrona = _brwInfoService.Strona
            };

            // Incremented after the Id is taken, so the next item gets the following number.
            _itemIdCounter++;

            // Amounts are filled right away because the service exposes results only for its
            // current row.
            CalculateAmountsForTreeItem(topItem, periodsCount);

            return topItem;
        }

        /// <summary>
        /// Oblicza kwoty dla podanego elementu.
        /// </summary>
        private void CalculateAmountsForTreeItem(FinancialStatementTreeItem item, int periods)
        {
            // Both checks throw, and a throw during a background load is caught and shown by
            // LoadDataAsync or RefreshDataAsync.
            if (item is null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (FinancialStatementsParameters is null)
            {
                throw new InvalidOperationException("Parametry sprawozdania finansowego nie zostały zdefiniowane.");
            }

            // Reallocates when the length does not match the month count, so indexes below
            // periodCount are always in range.
            if (item.Amounts is null || item.Amounts.Length != periods)
            {
                item.Amounts = new decimal[periods];
            }

            (int periodCount, int monthsPerPeriod) = CalculateNumberOfPeriods(periods);

            // Jeżeli wybrano opcję "Rok obrotowy"
            if (FinancialStatementsParameters.CalculateEndOfYear)
            {
                // Year mode stores one value, the result of the last month: with 12 months that is
                // Wynik(11) in Amounts[0].
                item.Amounts[0] = (decimal)_brwInfoService.Wynik(periods - 1);

                return;
            }

            // W przeciwnym przypadku obliczamy wyniki dla każdego okresu
            for (int idxPeriod = 0; idxPeriod < periodCount; idxPeriod++)
            {
                // Oblicz wynik dla danego okresu (ostatniego miesiąca w danym okresie)
                item.Amounts[idxPeriod] = (decimal)_brwInfoService.Wynik((idxPeriod * monthsPerPeriod) + (monthsPerPeriod - 1));

                // Jeżeli są to dane w okresach to odejmij saldo z poprzedniego okresu dla bieżącego okresu
                if (TopPlugin.SelectedDisplayMode == FinancialStatementsDisplayMode.InPeriods && idxPeriod > 0)
                {
                    item.Amounts[idxPeriod] -= (decimal)_brwInfoService.Wynik(((idxPeriod - 1) * monthsPerPeriod) + (monthsPerPeriod - 1));
                }
            }
        }

        /// <summary>
        /// Returns how many columns to show and how many months each column covers. The check order
        /// is quarter, half-year, year, then monthly.
        /// </summary>
        private (int period, int monthForPeriod) CalculateNumberOfPeriods(int currentPeriod)
        {
            if (FinancialStatementsParameters is null)
            {
                return (currentPeriod, 1);
            }

            // Jeżeli wybrano opcję "Kwartał"
            if (FinancialStatementsParameters.CalculateEndOfQuarter)
            {
                // Partial periods round up. For example, 7 months gives (3, 3) for quarters and
                // (2, 6) for half-years, while monthly gives (7, 1).
                return ((int)Math.Ceiling(currentPeriod / 3.0), 3);
            }
            // Jeżeli wybrano opcję "Półrocze"
            else if (FinancialStatementsParameters.CalculateEndOfHalfYear)
            {
                return ((int)Math.Ceiling(currentPeriod / 6.0), 6);
            }
            // Jeżeli wybrano opcję "Rok obrotowy"
            else if (FinancialStatementsParameters.CalculateEndOfYear)
            {
                return (1, 1);
            }
            // Domyślnie zwracamy wszystkie okresy
            else
            {
                return (currentPeriod, 1);
            }
        }

        /// <summary>
        /// Creates an item for the current row at the level named by callerName or by the
        /// processor. It adds the item under parentItem, or to items when there is no parent. It
        /// then advances the cursor and lets the processor add children while condition holds. The
        /// return value says whether the cursor still has rows, which ends every enclosing loop at
        /// the end of the side.
        /// </summary>
        private bool ProcessTreeLevel(
            ObservableCollection<FinancialStatementTreeItem> items,
            FinancialStatementTreeItem parentItem,
            int periodsCount,
            Func<bool> condition,
            Func<FinancialStatementTreeItem, int, bool> processor,
            string callerName = null)
        {
            // Ustal poziom na podstawie wywołującej metody
            string currentMethodName = callerName ?? processor.Method.Name;
            // The level comes from the processor's name. ProcessABCLevel passes ProcessIVXLevel,
            // so its item gets level 2, and only level 0 gives a description-only name.
            int currentLevel = GetTreeItemLevel(currentMethodName);

            // Tworzymy pozycje dla bieżącego poziomu
            FinancialStatementTreeItem item = CreateTreeItem(periodsCount, currentLevel, null);

            if (parentItem != null)
            {
                parentItem.Children.Add(item);
            }
            else
            {
                items.Add(item);
            }

            // Przechodzimy dalej do i kolejnej pozycji, tak długo jak przekazany warunek jest spełniony
            // UWAGA: Przekazany warunek weryfikuje ilość poziomów pomieszczonych w danej pozycji
            bool moveToNextItem = _brwInfoService.Kolejna();

            // Each processor call consumes its own row and any deeper ones. The loop ends when the
            // cursor runs out or the next row's counter for this depth is 0 or less, which returns
            // control to the shallower level.
            while (condition() && moveToNextItem)
            {
                moveToNextItem = processor(item, periodsCount);
            }

            return moveToNextItem;
        }

        /// <summary>
        /// The depth chain runs ABC → IVX → 123 → 4 → 5. Each step recurses while its own counter
        /// on the current row is positive.
        /// </summary>
        private bool ProcessABCLevel(ObservableCollection<FinancialStatementTreeItem> items, FinancialStatementTreeItem parentItem, int periodsCount)
        {
            return ProcessTreeLevel(items, parentItem, periodsCount,
                () => _brwInfoService.PozIVX > 0,
                ProcessIVXLevel);
        }

        private bool ProcessIVXLevel(FinancialStatementTreeItem parentItem, int periodsCount)
        {
            return ProcessTreeLevel(null, parentItem, periodsCount,
                () => _brwInfoService.Poz123 > 0,
                Process123Level);
        }

        private bool Process123Level(FinancialStatementTreeItem parentItem, int periodsCount)
        {
            return ProcessTreeLevel(null, parentItem, periodsCount,
                () => _brwInfoService.Poz4 > 0,
                ProcessLevel4);
        }

        private bool ProcessLevel4(FinancialStatementTreeItem parentItem, int periodsCount)
        {
            return ProcessTreeLevel(null, parentItem, periodsCount,
                () => _brwInfoService.Poz5 > 0,
                ProcessLevel5);
        }

        private bool ProcessLevel5(FinancialStatementTreeItem parentItem, int periodsCount)
        {
            // Level 5 has no deeper rows, so the condition is always false. The processor is a
            // lambda whose method name matches no level, so the name is passed explicitly to avoid
            // the throw in GetTreeItemLevel.
            return ProcessTreeLevel(null, parentItem, periodsCount,
                () => false,
                (_, __) => _brwInfoService.Kolejna(),
                nameof(ProcessLevel5));
        }

        private bool ProcessRootLevel(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            // The layout type read from the service picks between one shared root over all lines
            // and separate top-level lines.
            if (_brwInfoService.TypUkladu != _BRWTypUkladu.brwtuBilans_RZiS)
            {
                return ProcessRootLevelForProfitAndLoss(items, periodsCount);
            }

            return ProcessRootLevelForBilans(items, periodsCount);
        }

        private bool ProcessRootLevelForBilans(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            // The first row becomes a single level-0 root for the side. Every following row with
            // PozABC above 0 becomes a subtree under it.
            int currentLevel = GetTreeItemLevel(nameof(ProcessRootLevel));

            // Tworzymy element najbardziej nadrzędny dla danej linii
            FinancialStatementTreeItem topItem = CreateTreeItem(periodsCount, currentLevel, null);

            items.Add(topItem);

            // Przechodzimy do i kolejnej linii, tak długo jak ProcessABCLevel jest spełniony
            // UWAGA: ProcessABCLevel weryfikuje ilość poziomów każdej linii
            bool moveToNextItem = _brwInfoService.Kolejna();

            while (moveToNextItem && _brwInfoService.PozABC > 0)
            {
                moveToNextItem = ProcessABCLevel(items, topItem, periodsCount);
            }

            return moveToNextItem;
        }

        private bool ProcessRootLevelForProfitAndLoss(ObservableCollection<FinancialStatementTreeItem> items, int periodsCount)
        {
            // Przechodzimy do i kolejnej linii, tak długo jak ProcessABCLevel jest spełniony
            // UWAGA: ProcessABCLevel weryfikuje ilość poziomów każdej linii
            bool moveToNextItem = _brwInfoService.Kolejna();

            while (moveToNextItem && _brwInfoService.PozABC > 0)
            {
                // Each qualifying row becomes a top-level item at level 1, taken from the explicit
                // ProcessABCLevel name, with its IVX rows nested below.
                moveToNextItem = ProcessTreeLevel(items, null, periodsCount,
                () => _brwInfoService.PozIVX > 0,
                ProcessIVXLevel,
                nameof(ProcessABCLevel));
            }

            return moveToNextItem;
        }


        private int GetTreeItemLevel(string methodName)
        {
            // An unrecognized name throws ArgumentOutOfRangeException, so any new level method
            // must be added to this map.
            return methodName switch
            {
                nameof(ProcessRootLevel) => 0,
                nameof(ProcessABCLevel) => 1,
                nameof(ProcessIVXLevel) => 2,
                nameof(Process123Level) => 3,
                nameof(ProcessLevel4) => 4,
                nameof(ProcessLevel5) => 5,
                _ => throw new ArgumentOutOfRangeException(nameof(methodName), "Unknown level for " + methodName)
            };
        }

        /// <summary>
        /// The last argument is the one-based column position, not a count. The check order is
        /// month, quarter, half-year, year, and no flag gives an empty header.
        /// </summary>
        private string GetColumnName(DateTime periodDate, FinancialYear year, int periodsCount)
        {
            if (FinancialStatementsParameters is null)
            {
                // Without parameters the header falls back to the month name and calendar year,
                // for example "Marzec 2024" for a March date.
                return string.Format("{0} {1}", GetPolishMonthName(periodDate.Month), periodDate.Year);
            }

            if (FinancialStatementsParameters.CalculateEndOfMonth)
            {
                return string.Format("{0} {1}", GetPolishMonthName(periodDate.Month), periodDate.Year);
            }
            else if (FinancialStatementsParameters.CalculateEndOfQuarter)
            {
                return "Kwartał " + ToRomanNumeral(periodsCount) + " " + year.Name;
            }
            else if (FinancialStatementsParameters.CalculateEndOfHalfYear)
            {
                return "Półrocze " + ToRomanNumeral(periodsCount) + " " + year.Name;
            }
            else if (FinancialStatementsParameters.CalculateEndOfYear)
            {
                return "Rok " + year.Name;
            }
            else
            {
                return string.Empty;
            }
        }

        private static string GetPolishMonthName(int month)
        {
            string[] polishMonths = new string[]
            {
                "Styczeń", "Luty", "Marzec", "Kwiecień", "Maj", "Czerwiec", "Lipiec", "Sierpień", "Wrzesień", "Październik", "Listopad", "Grudzień"
            };

            // Months outside 1 to 12 give an empty string instead of an index error.
            return month >= 1 && month <= 12 ? polishMonths[month - 1] : string.Empty;
        }

        private static string ToRomanNumeral(int number)
        {
            // Values outside 1 to 12 come back as plain digits, for example 13 gives "13".
            if (number < 1 || number > 12)
                return number.ToString();

            string[] romanNumerals = new string[]
            {
                "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII"
            };

            return romanNumerals[number - 1];
        }

        private void InitializeCommands()
        {
            // The command has no CanExecute predicate, so it is always enabled.
            OpenParametersCommand = new DelegateCommand(OpenParameters);
        }

        private void OpenParameters()
        {
            try
            {
                // ShowParametersWindow already catches its own errors; this catch covers anything
                // thrown outside that inner try.
                ShowParametersWindow();
            }
            catch (Exception ex)
            {
                _showMessage?.ShowError($"Błąd podczas otwierania parametrów: {ex.Message}", null);
            }
        }


        #endregion Private Methods

        #region IDisposable

        /// <summary>
        /// Order matters little here, but the stop flag and StopImmediately only end a running
        /// background load early. They do not wait for it to finish.
        /// </summary>
        public void Dispose()
        {
            // Removes the Prism subscription and the display-mode handler.
            UnsubsrcibeEvents();

            var topPlugin = TopPlugin;
            if (topPlugin != null)
            {
                topPlugin.OpenParametersRequested -= OnOpenParametersRequested;
                topPlugin.RefreshDataRequested -= OnRefreshDataRequested;
            }

            // Seen by LoadAssetsData, LoadLiabilitiesData and LoadLossData before their next side
            // starts.
            _stopImmediately = true;
            _brwInfoService?.StopImmediately();
        }

        #endregion IDisposable
    }
}
