/*
 * Bottom-panel plugin for an accounting-turnovers card index that shows formatted totals for all
 * filtered rows and for the selected rows. All-row totals arrive as column-summary events, which
 * are accepted only for the grid id fixed by the first filter event. The two balances among those
 * totals go through a cancellable background refresh that stays off while IgnoreRefreshing is
 * true. Selection totals are recomputed on each selection change of the assigned grid by querying
 * the repository on a background task and summing the rows. Results from a superseded change are
 * discarded.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Wpf.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class AccountingTurnoversLastAnalyticalLevelCardIndexBottomPluginViewModel : ViewModelBase, ICardIndexPlugin<Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO>, ICardIndexPlugin, IUniqueElement
    {
        /// <summary>
        /// Repository that is queried for the rows behind the current selection; the constructor
        /// sets it once.
        /// </summary>
        private Api.Interfaces.Repositories.IAccountingTurnoversLastAnalyticalLevelCardIndexRepository accountingTurnoversLastAnalyticalLevelCardIndexRepository;
        /// <summary>
        /// Backing text of ActiveFilter, whose setter notifies only when the value changes.
        /// </summary>
        private string activeFilter;

        #region enable-disable refreshing
        /// <summary>
        /// Disable refrshing panel during initialize ViewModel.
        /// </summary>
        public bool IgnoreRefreshing { get; set; } = true;
        #endregion

        #region private fields

        /// <summary>
        /// Grid id this plugin listens to. While it is empty, events from any grid pass the
        /// subscription filters, and OnFilterApplied fills it from the first filter event.
        /// </summary>
        private string uidSensivity = string.Empty;

        /// <summary>
        /// Display strings for totals over all filtered rows, already formatted. They start as a
        /// zero with a comma separator and are replaced by ToString("N") output from summary
        /// events.
        /// </summary>
        private string sumAllBODebitAmount = "0,00";
        private string sumAllBOCreditAmount = "0,00";
        private string sumAllDebitAmount = "0,00";
        private string sumAllCreditAmount = "0,00";
        private string sumAllAccumulatedDebitAmount = "0,00";
        private string sumAllAccumulatedCreditAmount = "0,00";
        private string balanceAllDebitAmount = "0,00";
        private string balanceAllCreditAmount = "0,00";

        /// <summary>
        /// Display strings for totals over the selected rows. They are reset to the same zero text
        /// when nothing is selected or when the selection is an exclusion.
        /// </summary>
        private string sumSelectedBODebitAmount = "0,00";
        private string sumSelectedBOCreditAmount = "0,00";
        private string sumSelectedDebitAmount = "0,00";
        private string sumSelectedCreditAmount = "0,00";
        private string sumSelectedAccumulatedDebitAmount = "0,00";
        private string sumSelectedAccumulatedCreditAmount = "0,00";
        private string balanceSelectedDebitAmount = "0,00";
        private string balanceSelectedCreditAmount = "0,00";

        private ICardIndexGrid selectionViewModel;
        /// <summary>
        /// Backing field of AllCount; it stays 0 until a TotalRowsCount summary arrives.
        /// </summary>
        private int allCount;

        /// <summary>
        /// Each source belongs to the latest refresh of its kind. Starting a new refresh cancels
        /// the previous one, so the earlier task does not write stale text.
        /// </summary>
        private CancellationTokenSource refreshTotalSummaryAndBalancesCancellationToken;
        private CancellationTokenSource refreshSelectionSummaryCancellationToken;
        #endregion

        public AccountingTurnoversLastAnalyticalLevelCardIndexBottomPluginViewModel(
            Api.Interfaces.Repositories.IAccountingTurnoversLastAnalyticalLevelCardIndexRepository accountingTurnoversLastAnalyticalLevelCardIndexRepository)
        {
            this.accountingTurnoversLastAnalyticalLevelCardIndexRepository = accountingTurnoversLastAnalyticalLevelCardIndexRepository;
        }

        /// <summary>
        /// A new value is created per instance, so each plugin object gets its own identity.
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();

        /// <summary>
        /// Reading this property always throws NotSupportedException.
        /// </summary>
        public decimal SortIndex => throw new NotSupportedException();

        public string ActiveFilter
        {
            get => activeFilter;
            set
            {
                if (activeFilter != value)
                {
                    activeFilter = value;
                    OnPropertyChanged(nameof(ActiveFilter));
                }
            }
        }

        public string DragDropTag { get; set; }

        /// <summary>
        /// Fixed placement: this plugin always docks at the bottom.
        /// </summary>
        public PluginPlacement Placement => PluginPlacement.Bottom;

        public ICardIndexGrid SelectionViewModel
        {
            get
            {
                return selectionViewModel;
            }
            // Attaches SelectionStatusChanged so that selection changes in this grid drive the
            // selection totals. The value must not be null, because the handler is attached to it
            // directly.
            set
            {
                selectionViewModel = value;
                selectionViewModel.RowSelectionChanged += SelectionStatusChanged;
            }
        }

        /// <summary>
        /// Read live from the grid. SelectionStatusChanged raises the change notification for it,
        /// since the grid's count changes without this class seeing it.
        /// </summary>
        public int SelectedCount => SelectionViewModel.SelectedRowsCount;

        /// <summary>
        /// Uses the same backing field as the subscription filters in SubscribeSignals, so setting
        /// it here restricts which grid's events are accepted.
        /// </summary>
        public string UniqueId
        {
            get => uidSensivity;
            set => uidSensivity = value;
        }

        /// <summary>
        /// Each amount setter raises PropertyChanged only when the new string differs from the
        /// stored one.
        /// </summary>
        public string SumAllBODebitAmount
        {
            get { return sumAllBODebitAmount; }
            set
            {
                if (value != sumAllBODebitAmount)
                {
                    sumAllBODebitAmount = value;
                    OnPropertyChanged(nameof(SumAllBODebitAmount));
                }
            }
        }

        public string SumAllBOCreditAmount
        {
            get { return sumAllBOCreditAmount; }
            set
            {
                if (value != sumAllBOCreditAmount)
                {
                    sumAllBOCreditAmount = value;
                    OnPropertyChanged(nameof(SumAllBOCreditAmount));
                }
            }
        }

        public string SumAllDebitAmount
        {
            get { return sumAllDebitAmount; }
            set
            {
                if (value != sumAllDebitAmount)
                {
                    sumAllDebitAmount = value;
                    OnPropertyChanged(nameof(SumAllDebitAmount));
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
                    OnPropertyChanged(nameof(SumAllCreditAmount));
                }
            }
        }

        public string SumAllAccumulatedDebitAmount
        {
            get { return sumAllAccumulatedDebitAmount; }
            set
            {
                if (value != sumAllAccumulatedDebitAmount)
                {
                    sumAllAccumulatedDebitAmount = value;
                    OnPropertyChanged(nameof(SumAllAccumulatedDebitAmount));
                }
            }
        }

        public string SumAllAccumulatedCreditAmount
        {
            get { return sumAllAccumulatedCreditAmount; }
            set
            {
                if (value != sumAllAccumulatedCreditAmount)
                {
                    sumAllAccumulatedCreditAmount = value;
                    OnPropertyChanged(nameof(SumAllAccumulatedCreditAmount));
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
                    OnPropertyChanged(nameof(BalanceAllDebitAmount));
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
                    OnPropertyChanged(nameof(BalanceAllCreditAmount));
                }
            }
        }

        public string SumSelectedBODebitAmount
        {
            get { return sumSelectedBODebitAmount; }
            set
            {
                if (value != sumSelectedBODebitAmount)
                {
                    sumSelectedBODebitAmount = value;
                    OnPropertyChanged(nameof(SumSelectedBODebitAmount));
                }
            }
        }

        public string SumSelectedBOCreditAmount
        {
            get { return sumSelectedBOCreditAmount; }
            set
            {
                if (value != sumSelectedBOCreditAmount)
                {
                    sumSelectedBOCreditAmount = value;
                    OnPropertyChanged(nameof(SumSelectedBOCreditAmount));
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
                    OnPropertyChanged(nameof(SumSelectedDebitAmount));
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
                    OnPropertyChanged(nameof(SumSelectedCreditAmount));
                }
            }
        }

        public string SumSelectedAccumulatedDebitAmount
        {
            get { return sumSelectedAccumulatedDebitAmount; }
            set
            {
                if (value != sumSelectedAccumulatedDebitAmount)
                {
                    sumSelectedAccumulatedDebitAmount = value;
                    OnPropertyChanged(nameof(SumSelectedAccumulatedDebitAmount));
                }
            }
        }

        public string SumSelectedAccumulatedCreditAmount
        {
            get { return sumSelectedAccumulatedCreditAmount; }
            set
            {
                if (value != sumSelectedAccumulatedCreditAmount)
                {
                    sumSelectedAccumulatedCreditAmount = value;
                    OnPropertyChanged(nameof(SumSelectedAccumulatedCreditAmount));
                }
            }
        }

        public string BalanceSelectedDebitAmount
        {
            get { return balanceSelectedDebitAmount; }
            set
            {
                if (value != balanceSelectedDebitAmount)
                {
                    balanceSelectedDebitAmount = value;
                    OnPropertyChanged(nameof(BalanceSelectedDebitAmount));
                }
            }
        }

        public string BalanceSelectedCreditAmount
        {
            get { return balanceSelectedCreditAmount; }
            set
            {
                if (value != balanceSelectedCreditAmount)
                {
                    balanceSelectedCreditAmount = value;
                    OnPropertyChanged(nameof(BalanceSelectedCreditAmount));
                }
            }
        }

        /// <summary>
        /// Row count of the filtered data, taken from the TotalRowsCount entry of a summary event.
        /// </summary>
        public int AllCount
        {
            get
            {
                return this.allCount;
            }

            set
            {
                if (allCount != value)
                {
                    allCount = value;
                    OnPropertyChanged(nameof(AllCount));
                }
            }
        }

        #region public method
        /// <summary>
        /// Re-raises change notification for the six all-row sums so bindings reread them. The
        /// balances and the count are not included.
        /// </summary>
        public void CardIndexFilterChanged()
        {
            OnPropertyChanged(nameof(SumAllBODebitAmount));
            OnPropertyChanged(nameof(SumAllBOCreditAmount));
            OnPropertyChanged(nameof(SumAllDebitAmount));
            OnPropertyChanged(nameof(SumAllCreditAmount));
            OnPropertyChanged(nameof(SumAllAccumulatedDebitAmount));
            OnPropertyChanged(nameof(SumAllAccumulatedCreditAmount));
        }

        /// <summary>
        /// Always reports false and changes nothing.
        /// </summary>
        public bool SetDefaultValue()
        {
            return false;
        }

        /// <summary>
        /// Does nothing when another sidebar plugin is selected.
        /// </summary>
        public void SideBarSelected(ICardIndexPlugin other)
        {
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs on the grid's RowSelectionChanged. It notifies SelectedCount first, then starts a
        /// new selection refresh.
        /// </summary>
        private void SelectionStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SelectedCount));
            RefreshSelectionSummaryAndBalances();
        }
        #endregion

        #region protected overrides        
        /// <summary>
        /// Both subscriptions accept an event only while uidSensivity is empty or equals the
        /// event's UniqueId. The lambdas read the field each time they run, so once OnFilterApplied
        /// sets it, events from other grids are dropped.
        /// </summary>
        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            SignalManager.Subscribe<UniqueColumnTotalSummaryChangedEvent<Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO>>(OnTotalSummaryChanged, arg => string.IsNullOrEmpty(uidSensivity) || arg.UniqueId == uidSensivity);
            SignalManager.Subscribe<UniqueFilterAppliedEvent<Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO>>(OnFilterApplied, arg => string.IsNullOrEmpty(uidSensivity) || arg.UniqueId == uidSensivity);
        }

        /// <summary>
        /// Maps each column-summary entry by key to a display property, ignoring unknown keys.
        /// Balances are collected rather than shown directly. If a balance key is missing, its
        /// value stays 0, so the refresh then shows zero for it.
        /// </summary>
        private void OnTotalSummaryChanged(UniqueColumnTotalSummaryChangedEvent<Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO> obj)
        {
            decimal balanceDebit = 0m;
            decimal balanceCredit = 0m;
            foreach (KeyValuePair<string, decimal> colSummary in obj.ColumnsSummary)
            {
                switch (colSummary.Key)
                {
                    // The case labels use nameof on DTO members, so the keys in ColumnsSummary
                    // must match those member names exactly.
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.BODebitAmount):
                        // ToString("N") uses the current culture's separators with two decimals;
                        // for example, 1234.5 becomes 1234.50 with the culture's group separator.
                        // The explicit OnPropertyChanged after the setter raises the notification
                        // even when the text is unchanged.
                        SumAllBODebitAmount = colSummary.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllBODebitAmount));
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.BOCreditAmount):
                        SumAllBOCreditAmount = colSummary.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllBOCreditAmount));
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.DebitAmount):
                        SumAllDebitAmount = colSummary.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllDebitAmount));
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.CreditAmount):
                        SumAllCreditAmount = colSummary.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllCreditAmount));
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.AccumulatedDebit):
                        SumAllAccumulatedDebitAmount = colSummary.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllAccumulatedDebitAmount));
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.AccumulatedCredit):
                        SumAllAccumulatedCreditAmount = colSummary.Value.ToString("N");
                        OnPropertyChanged(nameof(SumAllAccumulatedCreditAmount));
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.BalanceDebit):
                        balanceDebit = colSummary.Value;
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.BalanceCredit):
                        balanceCredit = colSummary.Value;
                        break;
                    case nameof(Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO.TotalRowsCount):
                        // Convert.ToInt32 rounds to the nearest integer, with halves going to even
                        // (12.5 gives 12), and throws OverflowException beyond the int range.
                        AllCount = Convert.ToInt32(colSummary.Value);
                        OnPropertyChanged(nameof(AllCount));
                        break;
                    default:
                        //ignore
                        break;
                }
            }
            // Called after the loop so that both balances come from the same event.
            RefreshTotalSummaryAndBalances(balanceDebit, balanceCredit);
        }

        /// <summary>
        /// Does nothing while IgnoreRefreshing is true, which is its initial value, so the all-row
        /// balances keep their previous text until the flag is cleared. Otherwise the balances
        /// first show placeholder text, and a background task then writes the formatted numbers.
        /// </summary>
        private void RefreshTotalSummaryAndBalances(decimal balanceAllDebitAmount, decimal balanceAllCreditAmount)
        {
            if (IgnoreRefreshing)
            {
                return;
            }

            // Cancelling stops a task that has not started yet; one already running checks the
            // token before writing its values.
            refreshTotalSummaryAndBalancesCancellationToken?.Cancel();
            refreshTotalSummaryAndBalancesCancellationToken = new CancellationTokenSource();
            // The token is captured now so the task checks this call's token, not the field, which
            // a later call replaces.
            var token = refreshTotalSummaryAndBalancesCancellationToken.Token;

            this.BalanceAllDebitAmount = this.BalanceAllCreditAmount = "Wczytywanie...";
            Task.Run(() =>
            {
                // If a newer refresh cancelled this token after the task started, the newer call's
                // values win.
                if (token.IsCancellationRequested) { return; }
                this.BalanceAllDebitAmount = balanceAllDebitAmount.ToString("N");
                this.BalanceAllCreditAmount = balanceAllCreditAmount.ToString("N");
            }, token);
        }


        /// <summary>
        /// Does not check IgnoreRefreshing. The subquery is built on the calling thread from the
        /// grid's current selection, before either branch, and carries the listed parameter names
        /// into the repository request.
        /// </summary>
        private void RefreshSelectionSummaryAndBalances()
        {
            // The previous source is cancelled first, so an earlier query that is still running
            // discards its results. It therefore cannot overwrite the zeros or the newer totals
            // set below.
            refreshSelectionSummaryCancellationToken?.Cancel();
            refreshSelectionSummaryCancellationToken = new CancellationTokenSource();
            var token = refreshSelectionSummaryCancellationToken.Token;
            string subquery = selectionViewModel.PrepareSqlSubqueryWithParameters(
                selection: true,
                keyColumnAlias: "Id",
                inputParameters: "@kind,@periodFrom,@periodTo,@buffer,@includeBO,@yearEndTransfer,@includeOffBalanceAccounts,@currency,@uniqueId");

            // No selection, or an exclusion selection (ExceptSelected), is shown as zero without
            // querying the repository.
            if (selectionViewModel.SelectionStatus == SelectionStatus.NoSelection || selectionViewModel.SelectionStatus == SelectionStatus.ExceptSelected)
            {
                this.SumSelectedBODebitAmount = "0,00";
                this.SumSelectedBOCreditAmount = "0,00";
                this.SumSelectedDebitAmount = "0,00";
                this.SumSelectedCreditAmount = "0,00";
                this.SumSelectedAccumulatedDebitAmount = "0,00";
                this.SumSelectedAccumulatedCreditAmount = "0,00";
                this.BalanceSelectedDebitAmount = "0,00";
                this.BalanceSelectedCreditAmount = "0,00";
            }
            else
            {
                this.SumSelectedBODebitAmount = "Wczytywanie...";
                this.SumSelectedBOCreditAmount = "Wczytywanie...";
                this.SumSelectedDebitAmount = "Wczytywanie...";
                this.SumSelectedCreditAmount = "Wczytywanie...";
                this.BalanceSelectedDebitAmount = "Wczytywanie...";
                this.BalanceSelectedCreditAmount = "Wczytywanie...";
                this.SumSelectedAccumulatedDebitAmount = "Wczytywanie...";
                this.SumSelectedAccumulatedCreditAmount = "Wczytywanie...";
                // The query runs off the calling thread. Passing the token to Task.Run also skips
                // the task entirely if it is cancelled before it starts.
                Task.Run(() =>
                {
                    List<Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO> selectedList = this.accountingTurnoversLastAnalyticalLevelCardIndexRepository.ReadTurnoversLastAnalyticalLevelSummaryFor(
                        new Api.Interfaces.Repositories.AccountingTurnoversLastAnalyticalLevelCardIndexRequest()
                        {
                            Subquery = subquery,
                            RequestOwner = this
                        });

                    // Checked after the possibly slow query returns: a later selection change
                    // cancels this token, and the results are then dropped.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Each total is summed over all returned rows. An empty list sums to 0 and is
                    // shown as zero with two decimals.
                    this.SumSelectedBODebitAmount = selectedList.Sum(x => x.BODebitAmount).ToString("N");
                    this.SumSelectedBOCreditAmount = selectedList.Sum(x => x.BOCreditAmount).ToString("N");
                    this.SumSelectedDebitAmount = selectedList.Sum(x => x.DebitAmount).ToString("N");
                    this.SumSelectedCreditAmount = selectedList.Sum(x => x.CreditAmount).ToString("N");
                    this.SumSelectedAccumulatedDebitAmount = selectedList.Sum(x => x.AccumulatedDebit).ToString("N");
                    this.SumSelectedAccumulatedCreditAmount = selectedList.Sum(x => x.AccumulatedCredit).ToString("N");
                    this.BalanceSelectedDebitAmount = selectedList.Sum(x => x.BalanceDebit).ToString("N");
                    this.BalanceSelectedCreditAmount = selectedList.Sum(x => x.BalanceCredit).ToString("N");
                }, token);
            }
        }

        /// <summary>
        /// The first filter event fixes uidSensivity to that grid's id, and later events leave it
        /// unchanged. The AllCount notification is raised whether or not the count changed.
        /// </summary>
        private void OnFilterApplied(UniqueFilterAppliedEvent<Api.BusinessLayer.Entities.AccountingTurnoversLastAnalyticalLevelCardIndexDTO> obj)
        {
            if (string.IsNullOrEmpty(uidSensivity))
            {
                uidSensivity = obj.UniqueId;
            }
            OnPropertyChanged(nameof(AllCount));
        }

        /// <summary>
        /// This explicit implementation exposes the base class's SignalManager through
        /// ICardIndexPlugin. The manager a host assigns here is therefore the one SubscribeSignals
        /// subscribes on.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager { get => base.SignalManager; set => base.SignalManager = value; }
        #endregion
    }
}
