/*
 * A view model for the bottom strip of an accounting-records card index, showing debit and credit
 * totals, their balances and currency figures for all rows and for the selected rows. Total sums
 * arrive through a summary-changed signal; the all-rows balances are then computed on a background
 * task by the plugin service. Selected-row figures are recomputed on a background task by querying
 * the repository whenever the grid selection changes or a data-update notification arrives. Each
 * refresh path has its own cancellation source, so a newer request stops an older task from
 * writing results. The currency visibility flags are recomputed from the displayed strings each
 * time they are read.
 */
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    /// <summary>
    /// Implements the card index plugin contract for the bottom placement. Every displayed amount
    /// is held as preformatted text, not as a number, so the view binds straight to strings and any
    /// numeric test must parse them back.
    /// </summary>
    public class AccountingRecordsCardIndexBottomPluginViewModel :
        ViewModelBase, ICardIndexPlugin<AccountingRecordsCardIndexDTO>
    {
        /// <summary>
        /// Keeps the repository, service and filter manager, and subscribes to data-update
        /// notifications. No figures are loaded here; they fill in later as signals and selection
        /// events arrive.
        /// </summary>
        public AccountingRecordsCardIndexBottomPluginViewModel(
            IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository,
            IBasUpdateSubscription basUpdateSubscription,
            IAccountingRecordsCardIndexBottomPluginService accountingRecordsCardIndexBottomPluginService,
            IAccountingRecordsCardIndexFilterManager accountingRecordsCardIndexFilterManager)
        {
            this.accountingRecordsCardIndexRepository = accountingRecordsCardIndexRepository;
            // Any matching data-update notification recomputes the selected-row figures, because
            // edited records can change the sums of a selection that did not itself change.
            basUpdateSubscription.Subscribe(AccountingRecordsGridChanged, "zapisy");

            this.accountingRecordsCardIndexBottomPluginService = accountingRecordsCardIndexBottomPluginService;
            this.accountingRecordsCardIndexFilterManager = accountingRecordsCardIndexFilterManager;
        }

        private readonly IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository;
        private readonly IAccountingRecordsCardIndexBottomPluginService accountingRecordsCardIndexBottomPluginService;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private IAccountingRecordsCardIndexFilterManager accountingRecordsCardIndexFilterManager;

        /// <summary>
        /// Identifies the grid whose signals this plugin accepts; while empty, signals from any
        /// grid pass the filters set up in SubscribeSignals.
        /// </summary>
        private string uidSensivity = string.Empty;
        /// <summary>
        /// Written directly by OnTotalSummaryChanged, which then raises the AllCount notification
        /// itself.
        /// </summary>
        private int allCount = 0;
        private string sumAllDebitAmount = "0,00";
        private string sumAllCreditAmount = "0,00";
        private string sumAllCurrencyDebitAmount = emptyCurrency;
        private string sumAllCurrencyCreditAmount = emptyCurrency;
        private bool isAllCurrencyVisibility = false;

        private string sumSelectedDebitAmount = "0,00";
        private string sumSelectedCreditAmount = "0,00";
        private string sumSelectedCurrencyDebitAmount = emptyCurrency;
        private string sumSelectedCurrencyCreditAmount = emptyCurrency;
        private bool isSelectedCurrencyVisibility = false;

        private string balanceAllDebitAmount = "0,00";
        private string balanceAllCreditAmount = "0,00";
        private string balanceAllCurrencyDebitAmount = emptyCurrency;
        private string balanceAllCurrencyCreditAmount = emptyCurrency;

        private string balanceSelectedDebit = "0,00";
        private string balanceSelectedCredit = "0,00";
        private string balanceSelectedCurrencyDebitAmount = emptyCurrency;
        private string balanceSelectedCurrencyCreditAmount = emptyCurrency;

        /// <summary>
        /// Backing field for ActiveFilter; starts null, not empty.
        /// </summary>
        private string activeFilter = null;

        /// <summary>
        /// Backing field for SelectionViewModel; RefreshSelectionSummaryAndBalances reads its
        /// selection status and builds a subquery from it.
        /// </summary>
        private ICardIndexGrid selectionViewModel = null;

        /// <summary>
        /// One source per refresh path, so refreshing totals never cancels a selection refresh and
        /// the reverse.
        /// </summary>
        CancellationTokenSource refreshTotalSummaryAndBalancesCancellationToken;
        CancellationTokenSource refreshSelectionSummaryCancellationToken;

        /// <summary>
        /// Setting this before signals arrive pins the plugin to one grid; otherwise
        /// OnFilterApplied fills it from the first filter event.
        /// </summary>
        public string UniqueId { get => uidSensivity; set => uidSensivity = value; }

        /// <summary>
        /// Zero text used as the default and reset value of every currency field. Static fields are
        /// initialized before instance initializers run, so the fields above can use it even though
        /// it is declared later.
        /// </summary>
        private static string emptyCurrency = "0,00";
        public string SumAllDebitAmount
        {
            get { return sumAllDebitAmount; }
            set
            {
                if (value != sumAllDebitAmount)
                {
                    sumAllDebitAmount = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SumAllCreditAmount
        {
            get { return sumAllCreditAmount; }
            set
            {
                if (value != sumAllCreditAmount)
                {
                    sumAllCreditAmount = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Changing a currency sum also notifies both visibility flags, since their getters read
        /// this value.
        /// </summary>
        public string SumAllCurrencyDebitAmount
        {
            get { return sumAllCurrencyDebitAmount; }
            set
            {
                if (value != sumAllCurrencyDebitAmount)
                {
                    sumAllCurrencyDebitAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsAllCurrencyVisibility));
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        public string SumAllCurrencyCreditAmount
        {
            get { return sumAllCurrencyCreditAmount; }
            set
            {
                if (value != sumAllCurrencyCreditAmount)
                {
                    sumAllCurrencyCreditAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsAllCurrencyVisibility));
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        public string SumSelectedDebitAmount
        {
            get { return sumSelectedDebitAmount; }
            set
            {
                if (value != sumSelectedDebitAmount)
                {
                    sumSelectedDebitAmount = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SumSelectedCreditAmount
        {
            get { return sumSelectedCreditAmount; }
            set
            {
                if (value != sumSelectedCreditAmount)
                {
                    sumSelectedCreditAmount = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only the selected visibility flag reads the selected currency values, so only it is
        /// notified.
        /// </summary>
        public string SumSelectedCurrencyDebitAmount
        {
            get { return sumSelectedCurrencyDebitAmount; }
            set
            {
                if (value != sumSelectedCurrencyDebitAmount)
                {
                    sumSelectedCurrencyDebitAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        public string SumSelectedCurrencyCreditAmount
        {
            get { return sumSelectedCurrencyCreditAmount; }
            set
            {
                if (value != sumSelectedCurrencyCreditAmount)
                {
                    sumSelectedCurrencyCreditAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        public string BalanceAllDebitAmount
        {
            get { return balanceAllDebitAmount; }
            set
            {
                if (value != balanceAllDebitAmount)
                {
                    balanceAllDebitAmount = value;
                    OnPropertyChanged();
                }
            }
        }

        public string BalanceAllCreditAmount
        {
            get { return balanceAllCreditAmount; }
            set
            {
                if (value != balanceAllCreditAmount)
                {
                    balanceAllCreditAmount = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Reset to the zero text at the start of each total refresh, then replaced by the service
        /// result.
        /// </summary>
        public string BalanceAllCurrencyDebitAmount
        {
            get { return balanceAllCurrencyDebitAmount; }
            set
            {
                if (value != balanceAllCurrencyDebitAmount)
                {
                    balanceAllCurrencyDebitAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsAllCurrencyVisibility));
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        public string BalanceAllCurrencyCreditAmount
        {
            get { return balanceAllCurrencyCreditAmount; }
            set
            {
                if (value != balanceAllCurrencyCreditAmount)
                {
                    balanceAllCurrencyCreditAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsAllCurrencyVisibility));
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        /// <summary>
        /// Receives the debit-side difference, or the zero text when credits exceed debits.
        /// </summary>
        public string BalanceSelectedDebit
        {
            get { return balanceSelectedDebit; }
            set
            {
                if (value != balanceSelectedDebit)
                {
                    balanceSelectedDebit = value;
                    OnPropertyChanged();
                }
            }
        }

        public string BalanceSelectedCredit
        {
            get { return balanceSelectedCredit; }
            set
            {
                if (value != balanceSelectedCredit)
                {
                    balanceSelectedCredit = value;
                    OnPropertyChanged();
                }
            }
        }

        public string BalanceSelectedCurrencyDebitAmount
        {
            get { return balanceSelectedCurrencyDebitAmount; }
            set
            {
                if (value != balanceSelectedCurrencyDebitAmount)
                {
                    balanceSelectedCurrencyDebitAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        public string BalanceSelectedCurrencyCreditAmount
        {
            get { return balanceSelectedCurrencyCreditAmount; }
            set
            {
                if (value != balanceSelectedCurrencyCreditAmount)
                {
                    balanceSelectedCurrencyCreditAmount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsSelectedCurrencyVisibility));
                }
            }
        }

        /// <summary>
        /// The guard skips the notification when the count is unchanged; OnTotalSummaryChanged
        /// bypasses it by writing the field directly.
        /// </summary>
        public int AllCount
        {
            get { return allCount; }
            set
            {
                if (allCount != value)
                {
                    allCount = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Defaults to true, and while it is true RefreshTotalSummaryAndBalances returns at once,
        /// so the all-rows balances keep their previous text until a caller sets this to false.
        /// </summary>
        public bool IgnoreRefreshing { get; set; } = true;


        /// <summary>
        /// Recomputed on every read: true when any of the four all-rows currency strings parses as
        /// a decimal greater than zero. Negative values, text that does not parse and the loading
        /// placeholder all count as not visible. A value assigned through the setter is overwritten
        /// on the next read.
        /// </summary>
        public bool IsAllCurrencyVisibility
        {
            get
            {
                if (
                decimal.TryParse(SumAllCurrencyCreditAmount, out decimal SumAllCurrencyCreditAmountNum) && SumAllCurrencyCreditAmountNum > 0 ||
                decimal.TryParse(SumAllCurrencyDebitAmount, out decimal SumAllCurrencyDebitAmountNum) && SumAllCurrencyDebitAmountNum > 0 ||
                decimal.TryParse(BalanceAllCurrencyCreditAmount, out decimal BalanceAllCurrencyCreditAmountNum) && BalanceAllCurrencyCreditAmountNum > 0 ||
                decimal.TryParse(BalanceAllCurrencyDebitAmount, out decimal BalanceAllCurrencyDebitAmountNum) && BalanceAllCurrencyDebitAmountNum > 0
                )
                {
                    isAllCurrencyVisibility = true;
                }
                else
                {
                    isAllCurrencyVisibility = false;
                }

                return isAllCurrencyVisibility;
            }
            set
            {
                if (isAllCurrencyVisibility != value)
                {
                    isAllCurrencyVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Uses the same test as IsAllCurrencyVisibility plus the four selected-row currency
        /// strings, so it is true whenever the all-rows flag is true. The setter only stores a
        /// value that the next read replaces.
        /// </summary>
        public bool IsSelectedCurrencyVisibility
        {
            get
            {
                if (
                decimal.TryParse(SumAllCurrencyCreditAmount, out decimal SumAllCurrencyCreditAmountNum) && SumAllCurrencyCreditAmountNum > 0 ||
                decimal.TryParse(SumAllCurrencyDebitAmount, out decimal SumAllCurrencyDebitAmountNum) && SumAllCurrencyDebitAmountNum > 0 ||
                decimal.TryParse(BalanceAllCurrencyCreditAmount, out decimal BalanceAllCurrencyCreditAmountNum) && BalanceAllCurrencyCreditAmountNum > 0 ||
                decimal.TryParse(BalanceAllCurrencyDebitAmount, out decimal BalanceAllCurrencyDebitAmountNum) && BalanceAllCurrencyDebitAmountNum > 0 ||
                decimal.TryParse(SumSelectedCurrencyCreditAmount, out decimal SumSelectedCurrencyCreditAmountNum) && SumSelectedCurrencyCreditAmountNum > 0 ||
                decimal.TryParse(SumSelectedCurrencyDebitAmount, out decimal SumSelectedCurrencyDebitAmountNum) && SumSelectedCurrencyDebitAmountNum > 0 ||
                decimal.TryParse(BalanceSelectedCurrencyCreditAmount, out decimal BalanceSelectedCurrencyCreditAmountNum) && BalanceSelectedCurrencyCreditAmountNum > 0 ||
                decimal.TryParse(BalanceSelectedCurrencyDebitAmount, out decimal BalanceSelectedCurrencyDebitAmountNum) && BalanceSelectedCurrencyDebitAmountNum > 0
                )
                {
                    isSelectedCurrencyVisibility = true;
                }
                else
                {
                    isSelectedCurrencyVisibility = false;
                }

                return isSelectedCurrencyVisibility;
            }
            set
            {
                if (isSelectedCurrencyVisibility != value)
                {
                    isSelectedCurrencyVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read live from the grid, which must also implement ISelectedRowsProvider;
        /// SelectionStatusChanged raises the notification that makes the view read it again.
        /// </summary>
        public int SelectedCount => ((ISelectedRowsProvider)SelectionViewModel).SelectedRowsCount;
        public Guid Guid { get; } = Guid.NewGuid();
        public decimal SortIndex => throw new NotImplementedException();

        public string ActiveFilter
        {
            get => activeFilter;
            set
            {
                if (activeFilter != value)
                {
                    activeFilter = value;
                    OnPropertyChanged();
                }
            }
        }

        public string DragDropTag { get; set; }

        public PluginPlacement Placement => PluginPlacement.Bottom;

        /// <summary>
        /// Assigning a grid attaches SelectionStatusChanged to its RowSelectionChanged event, so
        /// every later selection change triggers a selected-row refresh.
        /// </summary>
        public ICardIndexGrid SelectionViewModel
        {
            get => selectionViewModel;
            set
            {
                selectionViewModel = value;
                selectionViewModel.RowSelectionChanged += SelectionStatusChanged;
            }
        }

        public bool CurrencyFilterCriteria { get; set; }

        /// <summary>
        /// Both subscriptions use the same predicate: while uidSensivity is empty every event is
        /// accepted, and after that only events whose UniqueId matches it. The process-wide scope
        /// means signals from other grids in the same process reach this filter.
        /// </summary>
        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();

            SignalManager.Subscribe<UniqueColumnTotalSummaryChangedEvent<AccountingRecordsCardIndexDTO>>(
                OnTotalSummaryChanged,
                (arg) => string.IsNullOrEmpty(uidSensivity) || arg.UniqueId == uidSensivity,
                EventPubSubScope.Process);

            SignalManager.Subscribe<UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO>>(
                OnFilterApplied,
                (arg) => string.IsNullOrEmpty(uidSensivity) || arg.UniqueId == uidSensivity,
                EventPubSubScope.Process);
        }

        /// <summary>
        /// Walks the column totals and fills the all-rows sums, keeping the raw decimals for the
        /// balance calculation. A column missing from the dictionary leaves its decimal at zero and
        /// its text unchanged. For example, with DebitAmount 1200.50 and CreditAmount 200 present
        /// and no currency keys, the balance refresh gets 200, 1200.50, 0 and 0.
        /// </summary>
        private void OnTotalSummaryChanged(UniqueColumnTotalSummaryChangedEvent<AccountingRecordsCardIndexDTO> obj)
        {
            decimal SumAllDebitAmountNum = default;
            decimal SumAllCreditAmountNum = default;
            decimal SumAllCurrencyDebitAmountNum = default;
            decimal SumAllCurrencyCreditAmountNum = default;

            foreach (var key in obj.ColumnsSummary)
            {
                switch (key.Key)
                {
                    case nameof(AccountingRecordsCardIndexDTO.DebitAmount):
                        SumAllDebitAmountNum = key.Value;
                        // The explicit notification after the setter fires even when the text did
                        // not change, so the view rereads the value on every summary signal.
                        SumAllDebitAmount = key.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllDebitAmount));
                        break;
                    case nameof(AccountingRecordsCardIndexDTO.CreditAmount):
                        SumAllCreditAmountNum = key.Value;
                        SumAllCreditAmount = key.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllCreditAmount));
                        break;
                    case nameof(AccountingRecordsCardIndexDTO.CurrencyDebitAmount):
                        SumAllCurrencyDebitAmountNum = key.Value;
                        // A zero currency sum is shown as the shared zero text rather than as a
                        // formatted zero, so it matches the default value.
                        SumAllCurrencyDebitAmount = key.Value == 0 ? emptyCurrency : key.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllCurrencyDebitAmount));
                        break;
                    case nameof(AccountingRecordsCardIndexDTO.CurrencyCreditAmount):
                        SumAllCurrencyCreditAmountNum = key.Value;
                        SumAllCurrencyCreditAmount = key.Value == 0 ? emptyCurrency : key.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllCurrencyCreditAmount));
                        break;
                    // The row count arrives as a decimal; Convert.ToInt32 rounds it and throws
                    // OverflowException outside the int range.
                    case "TotalRowsCount":
                        allCount = Convert.ToInt32(key.Value);
                        OnPropertyChanged(nameof(AllCount));
                        break;
                    default:
                        break;
                }
            }

            // The arguments are ordered credit, debit, currency debit, currency credit, matching
            // the parameter names of RefreshTotalSummaryAndBalances.
            RefreshTotalSummaryAndBalances(SumAllCreditAmountNum, SumAllDebitAmountNum, SumAllCurrencyDebitAmountNum, SumAllCurrencyCreditAmountNum);
        }

        /// <summary>
        /// The first filter event pins the plugin to that event's grid; later events leave the id
        /// alone and only renotify AllCount so the view rereads it.
        /// </summary>
        private void OnFilterApplied(UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO> obj)
        {
            if (string.IsNullOrEmpty(uidSensivity))
            {
                uidSensivity = obj.UniqueId;
            }
            OnPropertyChanged(nameof(AllCount));
        }

        /// <summary>
        /// A data-update notification reruns only the selected-row figures; the totals wait for the
        /// next summary signal.
        /// </summary>
        private void AccountingRecordsGridChanged(BasUpdateInfoEx arg)
        {
            RefreshSelectionSummaryAndBalances();
        }

        /// <summary>
        /// The count notification is raised first so the view shows the new count before the sums
        /// finish loading.
        /// </summary>
        private void SelectionStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SelectedCount));

            RefreshSelectionSummaryAndBalances();
        }

        /// <summary>
        /// Renotifies the four all-rows sums without changing their values, so bound views reread
        /// the current text.
        /// </summary>
        public void CardIndexFilterChanged()
        {
            OnPropertyChanged(nameof(SumAllDebitAmount));
            OnPropertyChanged(nameof(SumAllCreditAmount));
            OnPropertyChanged(nameof(SumAllCurrencyDebitAmount));
            OnPropertyChanged(nameof(SumAllCurrencyCreditAmount));
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool SetDefaultValue()
        {
            return false;
        }

        /// <summary>
        /// Selecting another sidebar plugin has no effect on this one.
        /// </summary>
        public void SideBarSelected(ICardIndexPlugin other)
        {
        }

        /// <summary>
        /// Computes the all-rows balances from the raw total sums using the plugin service on a
        /// thread-pool task. The four service calls return the strings that are displayed as they
        /// are.
        /// </summary>
        private void RefreshTotalSummaryAndBalances(decimal sumAllCreditAmount, decimal sumAllDebitAmount, decimal sumAllCurrencyDebitAmount, decimal sumAllCurrencyCreditAmount)
        {
            if (IgnoreRefreshing)
            {
                return;
            }

            // Cancelling stops a task that has not started yet. The running delegate checks the
            // token after calculating, so an older calculation does not overwrite newer balances.
            refreshTotalSummaryAndBalancesCancellationToken?.Cancel();
            refreshTotalSummaryAndBalancesCancellationToken = new CancellationTokenSource();
            var token = refreshTotalSummaryAndBalancesCancellationToken.Token;

            // The placeholder shows while the task runs. Resetting the currency balances to the
            // zero text means they no longer keep IsAllCurrencyVisibility true until new values
            // arrive.
            BalanceAllDebitAmount = BalanceAllCreditAmount = "Wczytywanie...";
            BalanceAllCurrencyDebitAmount = BalanceAllCurrencyCreditAmount = emptyCurrency;

            Task.Run(() =>
            {
                var balanceDebit = accountingRecordsCardIndexBottomPluginService.CalculateBalanceAllDebitAmount(sumAllCreditAmount, sumAllDebitAmount);
                var balanceCredit = accountingRecordsCardIndexBottomPluginService.CalculateBalanceAllCreditAmount(sumAllCreditAmount, sumAllDebitAmount);
                var balanceCurrencyDebit = accountingRecordsCardIndexBottomPluginService.CalculateBalanceAllCurrencyDebitAmount(sumAllCurrencyDebitAmount, sumAllCurrencyCreditAmount);
                var balanceCurrencyCredit = accountingRecordsCardIndexBottomPluginService.CalculateBalanceAllCurrencyCreditAmount(sumAllCurrencyDebitAmount, sumAllCurrencyCreditAmount);
                if (token.IsCancellationRequested) { return; }
                // These assignments run on the thread-pool thread, so PropertyChanged is raised
                // from that thread.
                BalanceAllDebitAmount = balanceDebit;
                BalanceAllCreditAmount = balanceCredit;
                BalanceAllCurrencyDebitAmount = balanceCurrencyDebit;
                BalanceAllCurrencyCreditAmount = balanceCurrencyCredit;
            }, token);
        }

        /// <summary>
        /// Recomputes sums and balances for the selected rows. The previous task is cancelled
        /// before the early return below, so an older task cannot later overwrite the zero values
        /// set there.
        /// </summary>
        private void RefreshSelectionSummaryAndBalances()
        {
            refreshSelectionSummaryCancellationToken?.Cancel();
            refreshSelectionSummaryCancellationToken = new CancellationTokenSource();
            var token = refreshSelectionSummaryCancellationToken.Token;

            // The subquery is built here, before the task starts, so the background read works
            // from the selection as it is at this call.
            var subquery = selectionViewModel.PrepareSqlSubqueryWithParameters(
                true, "Id", "@showOffsetAccounts,@showRecordFeatures,@uniqueId,@sessionId");

            // With no selection or a single selected row, every selected figure is reset to the
            // zero text and no query runs.
            if (selectionViewModel.SelectionStatus == SelectionStatus.RowSelected ||
                selectionViewModel.SelectionStatus == SelectionStatus.None)
            {
                SumSelectedDebitAmount = "0,00";
                SumSelectedCreditAmount = "0,00";
                SumSelectedCurrencyDebitAmount = emptyCurrency;
                SumSelectedCurrencyCreditAmount = emptyCurrency;

                BalanceSelectedDebit = "0,00";
                BalanceSelectedCredit = "0,00";
                BalanceSelectedCurrencyDebitAmount = emptyCurrency;
                BalanceSelectedCurrencyCreditAmount = emptyCurrency;
                return;
            }

            // Every selected field, the currency ones included, shows the placeholder while
            // loading; it does not parse as a decimal, so it does not count toward
            // IsSelectedCurrencyVisibility.
            SumSelectedDebitAmount = SumSelectedCreditAmount = BalanceSelectedDebit = BalanceSelectedCredit = "Wczytywanie...";
            SumSelectedCurrencyDebitAmount = SumSelectedCurrencyCreditAmount = BalanceSelectedCurrencyDebitAmount = BalanceSelectedCurrencyCreditAmount = "Wczytywanie...";

            Task.Run(() =>
            {
                // This repository call blocks the task; the token is checked only after it
                // returns, so a cancelled read still finishes but its results are discarded.
                var summaries = accountingRecordsCardIndexRepository.ReadAccountingRecordsSummaryFor(
                    new AccountingRecordsCardIndexRepositoryRequest()
                    {
                        Subquery = subquery,
                        RequestOwner = this
                    });
                if (token.IsCancellationRequested) { return; }
                // Debit and credit are summed over all returned summary rows and formatted with N.
                SumSelectedDebitAmount = summaries.Sum(x => x.DebitAmount).ToString("N");
                SumSelectedCreditAmount = summaries.Sum(x => x.CreditAmount).ToString("N");
                // When the repository returns more than one summary row, the currency sums show
                // the zero text; with one row or none they show that row's sum, or zero.
                SumSelectedCurrencyDebitAmount = summaries.Count > 1 ? emptyCurrency : summaries.Sum(x => x.CurrencyDebitAmount).ToString("N");
                SumSelectedCurrencyCreditAmount = summaries.Count > 1 ? emptyCurrency : summaries.Sum(x => x.CurrencyCreditAmount).ToString("N");

                // Only the larger side carries the difference. For example, debits 150 and credits
                // 100 give a debit balance of 50 formatted with N and credit zero text; equal sums
                // fall into this branch and give a formatted zero debit.
                if (summaries.Sum(x => x.DebitAmount) >= summaries.Sum(x => x.CreditAmount))
                {
                    BalanceSelectedDebit = (summaries.Sum(x => x.DebitAmount) - summaries.Sum(x => x.CreditAmount)).ToString("N");
                    BalanceSelectedCredit = "0,00";
                }
                else
                {
                    BalanceSelectedDebit = "0,00";
                    BalanceSelectedCredit = (summaries.Sum(x => x.CreditAmount) - summaries.Sum(x => x.DebitAmount)).ToString("N");
                }

                // With more than one summary row the currency balances stay at the zero text; this
                // return only ends the task.
                if (summaries.Count > 1)
                {
                    BalanceSelectedCurrencyDebitAmount = emptyCurrency;
                    BalanceSelectedCurrencyCreditAmount = emptyCurrency;
                    return;
                }
                else if (summaries.Sum(x => x.CurrencyDebitAmount) >= summaries.Sum(x => x.CurrencyCreditAmount))
                {
                    BalanceSelectedCurrencyDebitAmount = (summaries.Sum(x => x.CurrencyDebitAmount) - summaries.Sum(x => x.CurrencyCreditAmount)).ToString("N");
                    BalanceSelectedCurrencyCreditAmount = "0,00";
                }
                else
                {
                    BalanceSelectedCurrencyDebitAmount = "0,00";
                    BalanceSelectedCurrencyCreditAmount = (summaries.Sum(x => x.CurrencyCreditAmount) - summaries.Sum(x => x.CurrencyDebitAmount)).ToString("N");
                }        
            }, token);
        }

        #region Explicit implementation

        /// <summary>
        /// Exposes the base class SignalManager through the interface, so whoever holds the plugin
        /// as ICardIndexPlugin can read or replace it.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager { get => SignalManager; set => SignalManager = value; }

        #endregion Explicit implementation
    }
}
