/*
 * Backs the non-tax accounts screen: it holds the account rows with their balances, the user's
 * selection, and the filter flags (buffer, financial results, accumulated, period) that decide how
 * balances are computed. Rows are loaded through the settings service on the UI dispatcher, or
 * added from the account plan through the navigator. Their balances are refreshed by writing the
 * rows to the repository's virtual settings and reading virtual accounts back. Changing any filter
 * flag queues RefreshBalances, which runs refreshes one at a time and skips stale ones by version
 * number. Saving compares the live rows with a cloned baseline to publish added and deleted
 * account numbers, and the rest of the class exports reports and persists grid layouts.
 */
using DevExpress.XtraReports.UI;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Events;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Reports;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Users.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    /// <summary>
    /// Most state changes go through property setters that raise PropertyChanged only when the
    /// value actually differs. The filter setters also start a balance refresh.
    /// </summary>
    public class NonTaxAccountsParamsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Service
        private readonly IFkNavigator fkNavigator;
        private readonly IDateProvider dateProvider;
        private readonly INonTaxAccountsRepository nonTaxAccountsRepository;
        private readonly Common.Interfaces.IUserOperationsHistoryService userOperationsHistoryService;
        private readonly Users.Interfaces.Services.ILoginService loginService;
        private readonly IPeriodRepository periodRepository;
        private readonly INonTaxAccountsReport<NonTaxAccountsParamsViewModel> nonTaxAccountsReport;
        private readonly ICommonLayoutSettingsService settingsService;
        private readonly INonTaxAccountsSettingsService nonTaxAccountsSettingsService;
        private readonly IShowMessage showMessage;

        #endregion

        #region Model

        /// <summary>
        /// Rows shown in the grid. AccountsCollectionChanged subscribes ModelPropertyChanged to
        /// every added row and unsubscribes every removed row.
        /// </summary>
        public ObservableCollection<NonTaxAccountDTO> Accounts { get; internal set; }

        /// <summary>
        /// Cloned copies of the rows, taken after loading and after saving. SaveAccountsSettings
        /// and UserOperationsHistory diff the live rows against this list.
        /// </summary>
        public List<NonTaxAccountDTO> InitialAccounts { get; internal set; }

        public List<NonTaxAccountsRecordsDTO> AccountsRecords { get; internal set; }

        /// <summary>
        /// Rows selected in the grid. Changes raise IsAnySelected and recompute both summaries,
        /// except while GroupOperationProcessed is true.
        /// </summary>
        public ObservableCollection<NonTaxAccountDTO> SelectedAccounts { get; internal set; }

        /// <summary>
        /// Display labels keyed by AccountKind values. The constructor fills it with three entries,
        /// and KindValue and the history texts read it.
        /// </summary>
        public List<KeyValuePair<int, string>> AccountKindList { get; set; }

        /// <summary>
        /// Returns the label whose key equals accountKind, or null when no entry has that key.
        /// </summary>
        public string KindValue(int accountKind)
        {
            return AccountKindList
                .Where(x => x.Key == accountKind)
                .Select(x => x.Value)
                .FirstOrDefault();
        }

        public NonTaxAccountsParamsViewSettings nonTaxAccountsParamsViewSettings { get; set; }

        /// <summary>
        /// DeleteAccounts sets this flag around its removal loop. While it is set, selection
        /// changes skip their per-item summary recompute, and DeleteAccounts recomputes once
        /// afterwards.
        /// </summary>
        private bool GroupOperationProcessed { get; set; }
        #endregion

        #region Commands

        public ICommand SaveCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        public ICommand DeleteAccountsCommand { get; internal set; }

        public ICommand GoToAccountEntriesCommand { get; set; }

        public ICommand ChooseAccountCommand { get; internal set; }

        public ICommand ChooseAccountKindCommand { get; internal set; }

        public ICommand RefreshCommand { get; internal set; }

        public ICommand PrintCommand { get; internal set; }

        public ICommand PrintRecordsByAccountsCommand { get; internal set; }

        public ICommand PrintRecordsByPeriodsCommand { get; internal set; }

        public ICommand ExportToExcelCommand { get; internal set; }

        #endregion

        #region Events

        /// <summary>
        /// Called by CloseViewWithSaveParametr without a null check, so the view must assign it
        /// before the close command can run.
        /// </summary>
        public Action CloseView { get; set; }

        /// <summary>
        /// Called at the end of every DeleteAccounts run, also without a null check.
        /// </summary>
        public Action AccountsDeleted { get; set; }

        #endregion

        #region ViewModelProperties

        private NonTaxAccountsSummaryDTO selectedAccountsSummary;

        /// <summary>
        /// Totals over SelectedAccounts, replaced as a new object by each CalculateSummaries run.
        /// </summary>
        public NonTaxAccountsSummaryDTO SelectedAccountsSummary
        {
            get { return selectedAccountsSummary; }
            set
            {
                if (selectedAccountsSummary != value)
                {
                    selectedAccountsSummary = value;
                    OnPropertyChanged("SelectedAccountsSummary");
                }
            }
        }

        private NonTaxAccountsSummaryDTO accountsSummary;

        /// <summary>
        /// Totals over all rows, or over only cost or only profit rows, depending on
        /// CostAccountsVisible and ProfitAccountsVisible.
        /// </summary>
        public NonTaxAccountsSummaryDTO AccountsSummary
        {
            get { return accountsSummary; }
            set
            {
                if (accountsSummary != value)
                {
                    accountsSummary = value;
                    OnPropertyChanged("AccountsSummary");
                }
            }
        }

        private bool allAccountsVisible = true;
        /// <summary>
        /// Starts true. CalculateSummaries does not read it; it picks its filter from the cost and
        /// profit flags alone.
        /// </summary>
        public bool AllAccountsVisible
        {
            get { return allAccountsVisible; }
            set
            {
                if (allAccountsVisible != value)
                {
                    allAccountsVisible = value;
                    OnPropertyChanged("AllAccountsVisible");
                }
            }
        }

        private bool costAccountsVisible = false;
        /// <summary>
        /// CalculateSummaries checks this flag before ProfitAccountsVisible, so when both are true
        /// only cost rows are summed. Setting it does not recompute the summaries by itself.
        /// </summary>
        public bool CostAccountsVisible
        {
            get
            {
                return costAccountsVisible;
            }
            set
            {
                if (costAccountsVisible != value)
                {
                    costAccountsVisible = value;
                    OnPropertyChanged("CostAccountsVisible");
                }
            }
        }

        private bool profitAccountsVisible = false;
        public bool ProfitAccountsVisible
        {
            get
            {
                return profitAccountsVisible;
            }
            set
            {
                if (profitAccountsVisible != value)
                {
                    profitAccountsVisible = value;
                    OnPropertyChanged("ProfitAccountsVisible");
                }
            }
        }

        private bool isContextSet;
        /// <summary>
        /// Set by SetContext. While true, the per-user IncludeBuffer and IncludeFinancialResults
        /// settings are neither read nor written.
        /// </summary>
        public bool IsContextSet
        {
            get
            {
                return isContextSet;
            }
            set
            {
                if (value != isContextSet)
                {
                    isContextSet = value;
                    OnPropertyChanged("IsContextSet");
                }
            }
        }

        private bool includeBuffer;
        /// <summary>
        /// The constructor assigns the backing field directly, so the default value never triggers
        /// a refresh. Only later changes through this setter do.
        /// </summary>
        public bool IncludeBuffer
        {
            get
            {
                return includeBuffer;
            }
            set
            {
                if (value != includeBuffer)
                {
                    includeBuffer = value;
                    OnPropertyChanged("IncludeBuffer");
                    // Runs after the field is updated, so the queued refresh reads the new flag
                    // value.
                    RefreshBalances();
                }
            }
        }

        private bool includeFinancialResults;
        /// <summary>
        /// Same pattern as IncludeBuffer: a real change notifies the view and queues a balance
        /// refresh.
        /// </summary>
        public bool IncludeFinancialResults
        {
            get
            {
                return includeFinancialResults;
            }
            set
            {
                if (value != includeFinancialResults)
                {
                    includeFinancialResults = value;
                    OnPropertyChanged("IncludeFinancialResults");
                    RefreshBalances();
                }
            }
        }

        private bool accumulated;
        /// <summary>
        /// Chooses accumulated or single-period balances in ReadVirtualAccounts and
        /// OpenAccountEntries. A change queues a refresh.
        /// </summary>
        public bool Accumulated
        {
            get
            {
                return accumulated;
            }
            set
            {
                if (value != accumulated)
                {
                    accumulated = value;
                    OnPropertyChanged("Accumulated");
                    RefreshBalances();
                }
            }
        }

        private string period;
        /// <summary>
        /// Holds the month text built in the constructor or passed to SetContext. PeriodDate parses
        /// it, and a change queues a refresh.
        /// </summary>
        public string Period
        {
            get
            {
                return period;
            }
            set
            {
                if (value != period)
                {
                    period = value;
                    OnPropertyChanged("Period");
                    RefreshBalances();
                }
            }
        }

        /// <summary>
        /// Converts Period into a date that stays inside the current financial year. A month before
        /// the year's BeginDate gives BeginDate, and a month after EndDate gives EndDate.
        /// </summary>
        public DateTime PeriodDate
        {
            get
            {
                // DateTime.Parse uses the current culture. For month-only text it yields the first
                // day of that month.
                DateTime result = DateTime.Parse(period);

                // Each bound check reads the financial year of yearId from the repository again.
                // PeriodYear is not used here.
                if (result < periodRepository.ReadFinancialYear(yearId).BeginDate)
                {
                    result = periodRepository.ReadFinancialYear(yearId).BeginDate;
                }

                if (result > periodRepository.ReadFinancialYear(yearId).EndDate)
                {
                    result = periodRepository.ReadFinancialYear(yearId).EndDate;
                }

                return result;
            }
        }

        private FinancialYear periodYear;
        /// <summary>
        /// The setter raises a notification for SourcePeriod rather than PeriodYear, so bindings
        /// reread the list of periods for the newly chosen year.
        /// </summary>
        public FinancialYear PeriodYear
        {
            get
            {
                return periodYear;
            }
            set
            {

                periodYear = value;
                OnPropertyChanged("SourcePeriod");
            }
        }
        /// <summary>
        /// Queried from the repository on every read. When PeriodYear is null it falls back to the
        /// current yearId.
        /// </summary>
        public List<string> SourcePeriod
        {
            get
            {
                return periodRepository.ReadAllPeriodsForDocuments(PeriodYear != null ? PeriodYear.Id : yearId);
            }
        }

        /// <summary>
        /// Wait-indicator texts: the first is shown during balance refreshes and account additions,
        /// the second during PDF and Excel exports.
        /// </summary>
        public readonly string calculatingBalancesText = "Trwa wyliczanie sald";
        public readonly string exportPreparingText = "Trwa generowanie pliku";

        private bool showWaitIndicator;
        /// <summary>
        /// Assigned from background continuations as well as from the UI thread.
        /// </summary>
        public bool ShowWaitIndicator
        {
            get
            {
                return showWaitIndicator;
            }
            set
            {
                if (showWaitIndicator != value)
                {
                    showWaitIndicator = value;
                    OnPropertyChanged("ShowWaitIndicator");
                }
            }
        }

        private string waitIndicatorText;
        public string WaitIndicatorText
        {
            get
            {
                return waitIndicatorText;
            }
            set
            {
                if (waitIndicatorText != value)
                {
                    waitIndicatorText = value;
                    OnPropertyChanged("WaitIndicatorText");
                }
            }
        }

        /// <summary>
        /// Set to true by row adds, row removals and kind changes. StoreInitialAccountsColection
        /// clears it.
        /// </summary>
        public bool IsDataChanged { get; set; }

        private short yearId;

        /// <summary>
        /// The setter ignores the assigned value. The year comes only from dateProvider in the
        /// constructor.
        /// </summary>
        public short YearId
        {
            get { return yearId; }
            set
            {
            }
        }

        /// <summary>
        /// Captured once at construction and used as the key for per-user view settings. Other
        /// queries read loginService.CurrentUser.Id each time they run.
        /// </summary>
        private int userId;

        #endregion

        public NonTaxAccountsParamsViewModel(
            IFkNavigator fkNavigator,
            IDateProvider dateProvider,
            INonTaxAccountsRepository nonTaxAccountsRepository,
            Common.Interfaces.IUserOperationsHistoryService userOperationsHistoryService,
            Users.Interfaces.Services.ILoginService loginService,
            IPeriodRepository periodRepository,
            INonTaxAccountsReport<NonTaxAccountsParamsViewModel> nonTaxAccountsReport,
            ICommonLayoutSettingsService settingsService,
            INonTaxAccountsSettingsService nonTaxAccountsSettingsService,
            IShowMessage showMessage,
            IEventAggregator eventAggregator)
        {
            this.fkNavigator = fkNavigator;
            this.dateProvider = dateProvider;
            this.nonTaxAccountsRepository = nonTaxAccountsRepository;
            this.userOperationsHistoryService = userOperationsHistoryService;
            this.loginService = loginService;
            this.periodRepository = periodRepository;
            this.nonTaxAccountsReport = nonTaxAccountsReport;
            this.settingsService = settingsService;
            this.nonTaxAccountsSettingsService = nonTaxAccountsSettingsService;
            this.showMessage = showMessage;

            Accounts = new ObservableCollection<NonTaxAccountDTO>();
            InitialAccounts = new List<NonTaxAccountDTO>();
            SelectedAccounts = new ObservableCollection<NonTaxAccountDTO>();
            IsDataChanged = false;
            // Both ids are fixed for the lifetime of this instance. A later change of year or user
            // in the services is not picked up.
            yearId = dateProvider.GetCurrentYearId();
            userId = loginService.CurrentUser.Id;

            // Starts at the current posting month, then clamps it to the financial year. A posting
            // date after EndDate uses EndDate's month, and one before BeginDate uses BeginDate's
            // month.
            period = dateProvider.GetCurrentPostingDate().ToString("yyyy-MM");
            if (dateProvider.GetCurrentPostingDate() > periodRepository.ReadFinancialYear(yearId).EndDate)
            {
                period = periodRepository.ReadFinancialYear(yearId).EndDate.ToString("yyyy-MM");
            }
            if (dateProvider.GetCurrentPostingDate() < periodRepository.ReadFinancialYear(yearId).BeginDate)
            {
                period = periodRepository.ReadFinancialYear(yearId).BeginDate.ToString("yyyy-MM");
            }

            // These fields are set directly so that construction does not start three balance
            // refreshes through the setters.
            accumulated = true;
            includeBuffer = true;
            includeFinancialResults = true;

            // Subscribed before any rows load, so every loaded or added row gets
            // ModelPropertyChanged attached.
            Accounts.CollectionChanged += AccountsCollectionChanged;
            SelectedAccounts.CollectionChanged += SelectedCollectionChanged;

            AccountKindList = new List<KeyValuePair<int, string>>()
            {
                new KeyValuePair<int, string>((int)AccountKind.AccountKindNone, "<nie wybrano>"),
                new KeyValuePair<int, string>((int)AccountKind.AccountKindCost, "Koszt"),
                new KeyValuePair<int, string>((int)AccountKind.AccountKindProfit, "Przychód")
            };

            // Sets up the base class's signal handling from the aggregator. SaveAccountsSettings
            // later publishes through SignalManager.
            CreateMasterSignalManager(eventAggregator);

            SaveCommand = new DelegateCommand(SaveAccountsSettings);
            CloseCommand = new DelegateCommand(CloseViewWithSaveParametr);
            ChooseAccountCommand = new DelegateCommand(ChooseAccountFromPlan);
            RefreshCommand = new DelegateCommand(RefreshAccounts);
            PrintCommand = new DelegateCommand(PrintReport);
            PrintRecordsByAccountsCommand = new DelegateCommand(PrintRecordsByAccounts);
            PrintRecordsByPeriodsCommand = new DelegateCommand(PrintRecordsByPeriods);
            DeleteAccountsCommand = new DelegateCommand(DeleteAccounts);
            // The can-execute check always returns true. AccountEntriesExecute itself ignores a
            // null row or a row without an account number.
            GoToAccountEntriesCommand = new DelegateCommand<NonTaxAccountDTO>(AccountEntriesExecute,
                                                                              (NonTaxAccountDTO item) => { return true; });
            // The nullable flag chooses a detailed export. Null is treated as false.
            ExportToExcelCommand = new DelegateCommand<bool?>(ExportToExcel);

            // The hook is a static field on the row type, so it points at whichever instance of
            // this view model was constructed last.
            NonTaxAccountDTO.accountValidation = () =>
            {
                SetValidationFlags();
            };
        }

        #region Public Methods

        /// <summary>
        /// The work runs on a pool thread, but LoadAccounts marshals its part to the dispatcher.
        /// CalculateSummaries then runs on the pool thread. Rows are appended without clearing
        /// first, so a second call adds the rows again.
        /// </summary>
        public async Task LoadAccountsAndCalculateSummariesAsync()
        {
            await Task.Run(() =>
            {
                LoadAccounts();
                CalculateSummaries();
            });
        }

        /// <summary>
        /// Only Add and Remove are handled. Other actions such as Reset neither change
        /// subscriptions nor set IsDataChanged.
        /// </summary>
        private void AccountsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (NonTaxAccountDTO item in e.OldItems)
                    {
                        item.PropertyChanged -= ModelPropertyChanged;
                    }
                    IsDataChanged = true;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (NonTaxAccountDTO item in e.NewItems)
                    {
                        item.PropertyChanged += ModelPropertyChanged;
                    }
                    IsDataChanged = true;
                    break;
            }
        }

        private void SelectedCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!GroupOperationProcessed)
            {
                OnPropertyChanged("IsAnySelected");
                CalculateSummaries();
            }
        }

        /// <summary>
        /// Computed from the selection on each read. SelectedCollectionChanged raises its
        /// notification by hand.
        /// </summary>
        public bool IsAnySelected
        {
            get { return SelectedAccounts.Count > 0; }
        }

        /// <summary>
        /// Builds the grid totals from the rows chosen by the visibility flags. The selected-row
        /// totals always cover the whole selection, whatever the kind filter.
        /// </summary>
        public void CalculateSummaries()
        {
            if (costAccountsVisible)
            {
                AccountsSummary = nonTaxAccountsSettingsService.CalculateSummaries(Accounts.Where(x => x.Kind == (int)AccountKind.AccountKindCost).ToList());
            }
            else if (profitAccountsVisible)
            {
                AccountsSummary = nonTaxAccountsSettingsService.CalculateSummaries(Accounts.Where(x => x.Kind == (int)AccountKind.AccountKindProfit).ToList());
            }
            else
            {
                AccountsSummary = nonTaxAccountsSettingsService.CalculateSummaries(Accounts.ToList());
            }
            SelectedAccountsSummary = nonTaxAccountsSettingsService.CalculateSummaries(SelectedAccounts.ToList());
        }

        /// <summary>
        /// Reacts to edits inside a row. An empty account number deletes the row. A new account
        /// number is written to the virtual settings on its own, and the name and balances read
        /// back are copied onto the row. A kind change recomputes the totals.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.CompareTo("Account") == 0)
            {
                NonTaxAccountDTO acc = (NonTaxAccountDTO)sender;
                if (string.IsNullOrEmpty(acc.Account))
                {
                    // Removing the row also unsubscribes this handler through
                    // AccountsCollectionChanged and sets IsDataChanged.
                    Accounts.Remove(acc);
                }
                else
                {
                    NonTaxAccountsSettings settings = new NonTaxAccountsSettings();
                    settings.Accounts = new List<NonTaxAccountDTO>() { acc };

                    SaveAccountsVirtualSettings(settings);

                    // Every returned virtual account is copied onto the same row, so if more than
                    // one comes back the last one wins. The kind is then derived again from the
                    // copied balances.
                    nonTaxAccountsRepository.ReadVirtualAccounts(yearId, IncludeBuffer, IncludeFinancialResults, Accumulated, PeriodDate, loginService.CurrentUser.Id).ToList().ForEach(x =>
                    {
                        acc.FullName = x.FullName;
                        acc.DebitBalance = x.DebitBalance;
                        acc.CreditBalance = x.CreditBalance;
                        SetKindForAccount(ref acc);
                    });

                    SetValidationFlags();
                }
            }
            if (e.PropertyName.CompareTo("Kind") == 0)
            {
                CalculateSummaries();
                IsDataChanged = true;
            }
        }

        /// <summary>
        /// The whole load runs on the UI thread because Accounts is bound to the view. Each Add
        /// sets IsDataChanged, and the baseline snapshot afterwards resets it.
        /// </summary>
        private void LoadAccounts()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                nonTaxAccountsSettingsService.GetNonTaxAccounts(yearId, IncludeBuffer, IncludeFinancialResults, Accumulated, PeriodDate, loginService.CurrentUser.Id).ToList().ForEach(x =>
                {
                    Accounts.Add(x);
                });

                StoreInitialAccountsColection();
            });
        }

        /// <summary>
        /// Persists all rows for the year, then diffs them against the baseline with Except, which
        /// uses the row type's equality. For example, if rows compare equal by account number, a
        /// baseline of A,B and current rows of B,C publish new [C] and deleted [A]. The baseline is
        /// then retaken.
        /// </summary>
        public void SaveAccountsSettings()
        {
            nonTaxAccountsSettingsService.SaveNonTaxAccounts(Accounts.ToList(), yearId);

            List<string> newAccounts = Accounts.Except(InitialAccounts).Select(a => a.Account).ToList();
            List<string> deletedAccounts = InitialAccounts.Except(Accounts).Select(a => a.Account).ToList();

            SignalManager.Publish<NonTaxAccountsChangedEvent>(new NonTaxAccountsChangedEvent(newAccounts, deletedAccounts),
                EventPubSubScope.Application);

            StoreInitialAccountsColection();
        }

        /// <summary>
        /// Stores clones, so later edits to live rows do not change the baseline. Kind comparisons
        /// in UserOperationsHistory depend on this.
        /// </summary>
        private void StoreInitialAccountsColection()
        {
            InitialAccounts.Clear();
            InitialAccounts.AddRange(Accounts.Select(a => (NonTaxAccountDTO)a.Clone()));
            IsDataChanged = false;
        }

        /// <summary>
        /// Removes every selected row from Accounts, then validates, recomputes the totals once and
        /// notifies the view.
        /// </summary>
        public void DeleteAccounts()
        {
            GroupOperationProcessed = true;
            // Walks from the last index down, so that if a removal also shrinks SelectedAccounts,
            // the indices still to be visited stay valid.
            for (int i = SelectedAccounts.Count - 1; i >= 0; i--)
            {
                Accounts.Remove(SelectedAccounts[i]);
            }
            GroupOperationProcessed = false;

            SetValidationFlags();
            CalculateSummaries();

            AccountsDeleted();
        }

        /// <summary>
        /// Opens the entries of one account with the current filters passed as 0/1 flags. The
        /// financial-results flag is inverted: 1 means the results are excluded.
        /// </summary>
        public void AccountEntriesExecute(NonTaxAccountDTO item)
        {
            if (item != null && !string.IsNullOrEmpty(item.Account))
            {
                fkNavigator.OpenAccountEntries(item.Account, IncludeBuffer ? 1 : 0, !includeFinancialResults ? 1 : 0, accumulated ? 1 : 0, Period);
            }
        }

        /// <summary>
        /// The navigator's callback receives the chosen account numbers; its id argument is not
        /// used. The numbers are written to the virtual settings and read back with balances on a
        /// pool thread. The new rows are added on the dispatcher, and the wait indicator is hidden
        /// when the task ends, whether or not it failed.
        /// </summary>
        public void ChooseAccountFromPlan()
        {
            fkNavigator.ChooseAccountsFromPlan(this, (id, list) =>
            {
                WaitIndicatorText = calculatingBalancesText;
                ShowWaitIndicator = true;

                List<NonTaxAccountDTO> addedItems = new List<NonTaxAccountDTO>();

                Task.Run(() =>
                {
                    NonTaxAccountsSettings settings = new NonTaxAccountsSettings();
                    settings.Accounts = new List<NonTaxAccountDTO>();
                    list.ToList().ForEach(x => { settings.Accounts.Add(new NonTaxAccountDTO { Account = x }); });

                    // With an empty choice nothing is written or read. The dispatcher step still
                    // runs, so summaries and validation are recomputed over unchanged rows.
                    if (settings.Accounts.Count > 0)
                    {
                        SaveAccountsVirtualSettings(settings);

                        foreach (NonTaxAccountDTO item in nonTaxAccountsRepository.ReadVirtualAccounts(yearId, IncludeBuffer, IncludeFinancialResults, Accumulated, PeriodDate, loginService.CurrentUser.Id))
                        {
                            NonTaxAccountDTO account = item;
                            // A kind is derived from the balances for each returned row before it
                            // is shown.
                            SetKindForAccount(ref account);
                            addedItems.Add(account);
                        }
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        Accounts.AddRange(addedItems);
                        CalculateSummaries();
                        SetValidationFlags();
                    });
                }).ContinueWith(p => ShowWaitIndicator = false);
            }, () => { });

        }

        public void RefreshAccounts()
        {
            RefreshBalances();
        }

        /// <summary>
        /// When not in context mode, stores only IncludeBuffer and IncludeFinancialResults for this
        /// user and year; Accumulated and Period are not saved. Then closes the view.
        /// </summary>
        private void CloseViewWithSaveParametr()
        {
            if (!IsContextSet)
            {
                NonTaxAccountsParamsViewSettings settings = new NonTaxAccountsParamsViewSettings()
                {
                    IncludeBuffer = IncludeBuffer,
                    IncludeFinancialResults = IncludeFinancialResults
                };

                nonTaxAccountsRepository.UpdateNonTaxAccountsParamsViewSettings(settings, yearId, userId);
            }

            CloseView();
        }

        /// <summary>
        /// The result goes into a local variable that shadows the property of the same name. A null
        /// result leaves the defaults. Each value that differs goes through its setter and queues a
        /// balance refresh.
        /// </summary>
        public void GetNonTaxAccountsParamsViewSettings()
        {
            if (!IsContextSet)
            {
                NonTaxAccountsParamsViewSettings nonTaxAccountsParamsViewSettings =
                    nonTaxAccountsRepository.ReadNonTaxAccountsParamsViewSettings(yearId, userId);

                if (nonTaxAccountsParamsViewSettings != null)
                {
                    IncludeBuffer = nonTaxAccountsParamsViewSettings.IncludeBuffer;
                    IncludeFinancialResults = nonTaxAccountsParamsViewSettings.IncludeFinancialResults;
                }
            }
        }



        /// <summary>
        /// Writes the given rows to the repository's virtual settings for the current year.
        /// ReadVirtualAccounts then computes balances from them.
        /// </summary>
        private void SaveAccountsVirtualSettings(NonTaxAccountsSettings settings)
        {
            nonTaxAccountsRepository.UpdateAccountsVirtualSettings(settings, this.YearId);
        }

        /// <summary>
        /// Each setter that changes a value queues a refresh. Thanks to the version check in
        /// RefreshBalances, only the last queued refresh reads and applies balances. IsContextSet
        /// is set last, after the flags have been applied.
        /// </summary>
        public void SetContext(bool includeBuffer, bool includeFinancialResults, bool periodIncreasing, string period)
        {
            IncludeBuffer = includeBuffer;
            IncludeFinancialResults = includeFinancialResults;
            Accumulated = periodIncreasing;
            PeriodYear = periodRepository.ReadFinancialYear(yearId);
            Period = period;
            IsContextSet = true;
        }

        /// <summary>
        /// Hands all rows to the service for validation, then re-notifies IsNoErrors so the view
        /// rereads it.
        /// </summary>
        public void SetValidationFlags()
        {
            nonTaxAccountsSettingsService.ValidateNonTaxAccounts(Accounts.ToList());
            OnPropertyChanged("IsNoErrors");
        }

        /// <summary>
        /// A non-zero debit balance makes the row a cost; otherwise a non-zero credit balance makes
        /// it a profit; otherwise it has no kind. For example, debit 10 and credit 5 gives cost,
        /// because debit is checked first, while debit 0 and credit 150 gives profit.
        /// </summary>
        private void SetKindForAccount(ref NonTaxAccountDTO account)
        {
            if (account.DebitBalance != 0)
            {
                account.Kind = (int)AccountKind.AccountKindCost;
            }
            else if (account.CreditBalance != 0)
            {
                account.Kind = (int)AccountKind.AccountKindProfit;
            }
            else
            {
                account.Kind = (int)AccountKind.AccountKindNone;
            }
        }

        /// <summary>
        /// True when no row carries any of the four listed flags. Any other flag value counts as
        /// acceptable, and an empty list gives true.
        /// </summary>
        public bool IsNoErrors
        {
            get { return Accounts.Where(x => x.ValidationFlag == AccountValidationFlag.AccountNoSettings ||
                                            x.ValidationFlag == AccountValidationFlag.AccountNoSettingsId ||
                                            x.ValidationFlag == AccountValidationFlag.AccountNotNeeded ||
                                            x.ValidationFlag == AccountValidationFlag.AccountProfitWithInvesting
                                     ).Count() <= 0; 
            }
        }


        /// <summary>
        /// The chain starts as an already completed task, so the first refresh starts at once. The
        /// volatile counter is read from pool threads.
        /// </summary>
        private Task refreshTask = Task.FromResult(0);
        private volatile int refreshVersion;

        /// <summary>
        /// Each call raises the version and snapshots the rows on the calling thread. It then
        /// appends its work to refreshTask, so refreshes run one after another. A queued run whose
        /// version is no longer the latest returns at once. For example, three flag changes in
        /// quick succession queue versions 1, 2 and 3; version 2 returns without work and version 3
        /// does it.
        /// </summary>
        private void RefreshBalances()
        {
            WaitIndicatorText = calculatingBalancesText;
            ShowWaitIndicator = true;

            int version = ++refreshVersion;
            List<NonTaxAccountDTO> snapshot = Accounts.ToList();

            refreshTask = refreshTask.ContinueWith(t =>
            {
                if (version != refreshVersion)
                {
                    return;
                }

                // The flags and PeriodDate are read when this continuation runs, not when it was
                // queued, so the latest values are used.
                NonTaxAccountsSettings settings = new NonTaxAccountsSettings();
                settings.Accounts = new List<NonTaxAccountDTO>();
                snapshot.ForEach(x =>
                {
                    settings.Accounts.Add(x);
                });

                if (settings.Accounts.Count > 0)
                {
                    SaveAccountsVirtualSettings(settings);

                    nonTaxAccountsRepository.ReadVirtualAccounts(yearId, IncludeBuffer, IncludeFinancialResults, Accumulated, PeriodDate, loginService.CurrentUser.Id).ToList().ForEach(x =>
                    {
                        // Balances are written into the snapshot's row objects, which are the same
                        // instances shown in Accounts, matched by account number. Rows added after
                        // the snapshot are not updated.
                        snapshot.Where(y => y.Account == x.Account).ToList().ForEach(z =>
                        {
                            z.DebitBalance = x.DebitBalance;
                            z.CreditBalance = x.CreditBalance;
                        });
                    });

                    CalculateSummaries();
                    SetValidationFlags();
                }
            }, TaskScheduler.Default);

            // The indicator is hidden only if no newer refresh has been queued since. A newer
            // refresh hides it through its own continuation.
            refreshTask.ContinueWith(p =>
            {
                if (version == refreshVersion)
                {
                    ShowWaitIndicator = false;
                }
            });
        }

        /// <summary>
        /// For every selected row, sets the kind on all rows with the same account number. Each
        /// kind change that a row reports recomputes the totals and sets IsDataChanged through
        /// ModelPropertyChanged.
        /// </summary>
        public void GroupSetProfitCost(AccountKind accountKind)
        {
            foreach (NonTaxAccountDTO account in SelectedAccounts)
            {
                Accounts.Where(x => x.Account == account.Account).ToList().ForEach(x =>
                {
                    x.Kind = (int)accountKind;
                });
            }
        }
        /// <summary>
        /// The parameter shadows the Accounts property, so every loop here, including the Except
        /// calls, uses the list passed in. A row counts as modified when its account number matches
        /// a baseline row and its kind differs; it is logged with the old and new kind labels. Rows
        /// added or removed are found with Except, which uses the row type's equality.
        /// </summary>
        public void UserOperationsHistory(List<NonTaxAccountDTO> Accounts)
        {
            string opis = "";
            //Modyfikacja
            foreach (NonTaxAccountDTO accountAfter in Accounts)
            {
                foreach (NonTaxAccountDTO accountBefore in InitialAccounts)
                {
                    if (accountAfter.Account.Equals(accountBefore.Account))
                    {
                        if (!accountAfter.Kind.Equals(accountBefore.Kind))
                        {
                            opis = "Zmieniono: " +
                            "[Konto]: \"" + accountBefore.Account + "\", [Skrót konta]:" + accountBefore.FullName + "\"";
                            if (!accountAfter.Kind.Equals(accountBefore.Kind))
                            {
                                opis += ", Zmieniono [Koszt/Przychód] z: \"" + KindValue(accountBefore.Kind) + "\" na:  \"" + KindValue(accountAfter.Kind) + "\"";
                            }
                            opis += ".";
                            UserOperationsHistoryAdd("Modyfikacja", opis);
                        }
                    }
                }
            }
            opis = "";
            //Dodanie
            foreach (NonTaxAccountDTO accountAfter in Accounts.AsQueryable().Except(InitialAccounts.AsQueryable()))
            {
                opis = "Dodano: " +
                    "[Konto]: \"" + accountAfter.Account + "\", " +
                    "[Skrót konta]: \"" + accountAfter.FullName + "\", " +
                    "[Koszt/Przychód]: \"" + KindValue(accountAfter.Kind) + "\".";
                UserOperationsHistoryAdd("Dodanie", opis);
            }

            opis = "";
            //Usunięcie
            foreach (NonTaxAccountDTO accountAfter in InitialAccounts.AsQueryable().Except(Accounts.AsQueryable()))
            {
                opis = "Usunięto:" +
                    " [Konto]: \"" + accountAfter.Account + "\", " +
                    "[Skrót konta]: \"" + accountAfter.FullName + "\", " +
                    "[Koszt/Przychód]: \"" + KindValue(accountAfter.Kind) + "\".";
                UserOperationsHistoryAdd("Usunięcie", opis);
            }
        }
        public void UserOperationsHistoryAdd(string operation, string description)
        {
            string login = loginService.CurrentUser.Login.Substring(loginService.CurrentUser.Login.IndexOf("\\") + 1);
            userOperationsHistoryService.AddNewRecord(login, "Konto niepodatkowe", operation, "", "", "", "", "", description, "FKF",
                         0, dateProvider.GetCurrentYear(), "", null);
        }

        /// <summary>
        /// Builds the summary report on a pool thread and exports it as a PDF to the temp folder.
        /// The file name is timestamped to the second. The file is opened through the shell, and
        /// the wait indicator is hidden when the task ends, whether or not it faulted.
        /// </summary>
        public void PrintReport()
        {
            WaitIndicatorText = exportPreparingText;
            ShowWaitIndicator = true;
            Task.Run(() =>
            {
                XtraReport report = nonTaxAccountsReport.CreateReport(this);

                string filepdf = Path.Combine(Path.GetTempPath(), $"Konta niepodatkowe_{DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss")}.pdf");
                report.ExportToPdf(filepdf);
                System.Diagnostics.Process.Start(filepdf);
            }).ContinueWith(p => ShowWaitIndicator = false);
        }

        /// <summary>
        /// Same flow as PrintReport, but builds the report with records grouped by account.
        /// </summary>
        public void PrintRecordsByAccounts()
        {
            WaitIndicatorText = exportPreparingText;
            ShowWaitIndicator = true;
            Task.Run(() =>
            {
                XtraReport report = nonTaxAccountsReport.CreateReportWithRecordsByAccounts(this);

                string filepdf = Path.Combine(Path.GetTempPath(), $"Konta niepodatkowe_{DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss")}.pdf");
                report.ExportToPdf(filepdf);
                System.Diagnostics.Process.Start(filepdf);
            }).ContinueWith(p => ShowWaitIndicator = false);
        }

        /// <summary>
        /// Same flow as PrintReport, but builds the report with records grouped by period.
        /// </summary>
        public void PrintRecordsByPeriods()
        {
            WaitIndicatorText = exportPreparingText;
            ShowWaitIndicator = true;
            Task.Run(() =>
            {
                XtraReport report = nonTaxAccountsReport.CreateReportWithRecordsByPeriods(this);

                string filepdf = Path.Combine(Path.GetTempPath(), $"Konta niepodatkowe_{DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss")}.pdf");
                report.ExportToPdf(filepdf);
                System.Diagnostics.Process.Start(filepdf);
            }).ContinueWith(p => ShowWaitIndicator = false);
        }

        /// <summary>
        /// The save dialog runs on the calling thread before any work starts, and cancelling it
        /// does nothing. The export runs on a pool thread, and its exceptions are shown as an error
        /// message instead of faulting the task.
        /// </summary>
        public void ExportToExcel(bool? detailedExport)
        {
            bool detailed = detailedExport.GetValueOrDefault();
            SaveFileDialog dialog = new SaveFileDialog()
            {
                FileName = $"Konta_niepodatkowe{(detailed ? "_z_zapisami" : "")}_{DateTime.Now.ToShortDateString()}",
                Filter = "Pliki programu Excel (.xlsx)|*.xlsx"
            };

            if (dialog.ShowDialog() != true) return;

            WaitIndicatorText = exportPreparingText;
            ShowWaitIndicator = true;
            Task.Run(() =>
            {
                try
                {
                    nonTaxAccountsReport.ExportToExcel(this, dialog.FileName, detailed);
                }
                catch (Exception ex)
                {
                    showMessage.ShowError(ex.Message);
                }
            }).ContinueWith(p => ShowWaitIndicator = false);
        }

        /// <summary>
        /// Parses the layout XML and removes the first property element named FilterString found at
        /// any depth. The stored default layout therefore carries no grid filter. Malformed XML
        /// makes XElement.Parse throw.
        /// </summary>
        private void PrepareDefaultLayoutSettings(ref string value)
        {
            XElement view = XElement.Parse(value);

            XElement element = view.Descendants("property").FirstOrDefault(x => (string)x.Attribute("name") == "FilterString");

            if (element != null)
            {
                element.Remove();
            }

            value = view.ToString();
        }


        /// <summary>
        /// Cached layout setting shared by the save and restore methods. It is created on the first
        /// save or filled on the first restore.
        /// </summary>
        private CommonUserSetting layout;
        /// <summary>
        /// Does nothing without a logged-in user. The first call builds a setting keyed by view and
        /// grid name. Later calls reuse the cached setting and save only when the cleaned XML
        /// differs from what it already holds.
        /// </summary>
        public void SaveDefaultLayoutSettings(string value, string viewName, string gridName)
        {
            if (loginService.CurrentUser == null)
            {
                return;
            }
            PrepareDefaultLayoutSettings(ref value);

            if (layout == null)
            {
                layout = new CommonUserSetting
                {
                    App = "FKF",
                    Irremovable = false,
                    LastUsed = true,
                    SettingKey = viewName + "_" + gridName,
                    SettingName = "DefaultView",
                    UserId = loginService.CurrentUser.Id,
                    Value = value
                };
            }
            else
            {
                if (layout.Value == value)
                {
                    return;
                }
                layout.Value = value;
            }

            settingsService.SaveLayoutSetting(layout);

        }

        /// <summary>
        /// Reads from the service only when nothing is cached or the cached value is empty. Returns
        /// an empty string when no setting exists.
        /// </summary>
        public string RestoreLastUsedLayoutSettings(string viewName, string gridName)
        {
            if (layout == null || layout.Value == "")
            {
                layout = settingsService.ReadLayoutSetting("FKF", viewName + "_" + gridName, true);
            }
            return layout?.Value ?? "";
        }
        #endregion
    }

}
