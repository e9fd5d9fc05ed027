/*
 * A card-index view showing account turnovers in a grid, with summed amount columns and period
 * data for the filter. The constructor stores the injected services, sets up the shared
 * CardIndexControl and then configures the grid and subscribes to its events. On load it fills a
 * periods dictionary from the current year's financial periods. Each filter change rebuilds the
 * total summaries and, on the first one only, applies the default sort on columns Sort0 to Sort5
 * and then Account. When sorting starts, the Sort columns are kept in the same direction as
 * Account, and ClosingFrame releases the instance number, the filter parameters and the parameters
 * window.
 */
namespace Sage.PL.FK.Api.ViewLayer.Views {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using DevExpress.Xpf.Editors.Settings;
    using DevExpress.Xpf.Grid;
    using Prism.Events;
    using Sage.PL.App.Interfaces;
    using Sage.PL.Common.Controls;
    using Sage.PL.Common.Controls.Helpers;
    using Sage.PL.Common.Controls.Views;
    using Sage.PL.Common.Interfaces;
    using Sage.PL.Common.Metadata.API.DTO;
    using Sage.PL.Common.Metadata.API.Repositories;
    using Sage.PL.FK.Api.Interfaces;
    using Sage.PL.FK.Api.Interfaces.CardIndex;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using Sage.PL.FK.Api.ViewLayer.ViewModel;

    /// <summary>
    /// Interaction logic for AccountingTurnoversCardIndexView.xaml
    /// </summary>
    public partial class AccountingTurnoversCardIndexView : CardIndexView, IUniqueElement {
        #region Private fields

        /// <summary>
        /// Field names of grid columns and summary items; each must match a column FieldName
        /// defined for CardIndexGrid, or the lookups in InitializeGridParameters and the sort
        /// handlers will not find it.
        /// </summary>
        private static string account = "Account";

        private static string debitOpeningBalance = "DebitOpeningBalance";

        private static string creditOpeningBalance = "CreditOpeningBalance";

        private static string debitAmount = "DebitAmount";

        private static string creditAmount = "CreditAmount";

        private static string debitAmountYTD = "DebitAmountYTD";

        private static string creditAmountYTD = "CreditAmountYTD";

        private static string debitBalance = "DebitBalance";

        private static string creditBalance = "CreditBalance";
        private IEventAggregator eventAggregator;
        private IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository;
        private readonly IDateProvider dateProvider;
        private readonly IPeriodRepository periodRepository;
        private readonly IMemoryElementsRepository memoryElementsRepository;
        private readonly IAccountingTurnoversCardIndexFilterManager filterManager;
        /// <summary>
        /// Assigned once through the InstancesRegistry setter; stays null if the setter is never
        /// called, which ClosingFrame allows for.
        /// </summary>
        private IInstancesRegistry instancesRegistry;
        /// <summary>
        /// Number returned by Increment when the registry is set, handed back to Decrement on
        /// close.
        /// </summary>
        private int myInstanceNumber;
        /// <summary>
        /// Set when a column filter popup opens and cleared after the next collection load, so that
        /// load does not move focus away from the popup.
        /// </summary>
        private bool isFilterVisible;
        /// <summary>
        /// Makes AddFirstSortingToGrid run only once per view instance, on the first filter change.
        /// </summary>
        private bool IsFirstOpen = true;

        #endregion Private fields

        #region Public constructors

        public AccountingTurnoversCardIndexView(AccountingTurnoversCardIndexViewModel viewModel, TreeViewLayoutManagerViewModel layoutManagerViewModel, IAccountingTurnoversCardIndexFilterManager filterManager, ISettingsService settingsService, ICardIndexIdentifiersRepository identifiersRepository, ICommonLayoutSettingsService layoutSettingsService, IShellNavigator shellNavigator, IShowMessage showMessageService, IEventAggregator eventAggregator, ISearchColumnFilter searchColumnFilter, IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository, IDateProvider dateProvider, IPeriodRepository periodRepository, IMemoryElementsRepository memoryElementsRepository)
            : base(viewModel) {
            // InitializeComponent creates CardIndexControl and CardIndexGrid from XAML, so it must
            // run before anything below touches them.
            this.InitializeComponent();
            this.accountingTurnoversCardIndexRepository = accountingTurnoversCardIndexRepository;
            this.dateProvider = dateProvider;
            this.periodRepository = periodRepository;
            this.memoryElementsRepository = memoryElementsRepository;
            this.filterManager = filterManager;
            this.Initialize(this.CardIndexControl, showMessageService);

            layoutManagerViewModel.IsFilterToggleSwitchVisible = true;
            // The view model gets the control's UniqueId before the control is initialized with
            // that view model.
            viewModel.UniqueId = this.CardIndexControl.UniqueId;
            this.CardIndexControl.Initialize(
                viewModel,
                layoutManagerViewModel,
                settingsService,
                identifiersRepository,
                layoutSettingsService,
                shellNavigator,
                new ResourceDictionary() {
                    Source = new Uri("pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml"),
                },
                showMessageService,
                null,
                null,
                searchColumnFilter,
                new CardIndexClipboardCopier(viewModel.Source, 16384));
            // Exports write a default numeric value in place of null and include all rows, not
            // only the selected ones.
            this.CardIndexControl.UseExportDefaultNumericValueInsteadOfNull = true;
            this.CardIndexControl.ExportSelectedRowsOnly = false;
            this.eventAggregator = eventAggregator;
            // Loaded can fire more than once; the handler rebuilds the periods dictionary each
            // time.
            this.Loaded += this.AccountingTurnoversCardIndexView_Loaded;
            // Runs after CardIndexControl.Initialize, so the grid is configured on an initialized
            // control.
            this.InitializeGridParameters();
        }

        #endregion Public constructors

        #region Public properties

        /// <summary>
        /// Delegates to the control, so the view and its CardIndexControl always share one
        /// identifier.
        /// </summary>
        public string UniqueId {
            get => this.CardIndexControl.UniqueId;
            set => this.CardIndexControl.UniqueId = value;
        }

        #endregion Public properties

        #region Public methods

        public CardIndexControl GetCardIndexControl() => this.CardIndexControl;

        /// <summary>
        /// Write-only and single-assignment: the first value registers this view and receives an
        /// instance number, and any later assignment throws instead of registering again.
        /// </summary>
        public IInstancesRegistry InstancesRegistry {
            set {
                if (this.instancesRegistry == null) {
                    this.instancesRegistry = value;
                    this.myInstanceNumber = this.instancesRegistry.Increment();
                } else {
                    throw new Exception("Rejestr instancji został już określony");
                }
            }
        }

        #endregion Public methods

        #region Private methods

        private void InitializeGridParameters() {
            // If CardIndexGrid is not a CardIndexGridControl, nothing here is applied and none of
            // the grid event handlers below are subscribed.
            if (this.CardIndexGrid is CardIndexGridControl grid) {
                grid.SelectionMode = MultiSelectMode.None;
                grid.View.NavigationStyle = GridViewNavigationStyle.Row;
                grid.View.ShowTotalSummary = true;
                grid.View.IsTotalSummaryMenuEnabled = false;
                grid.View.AllowFilterEditor = DevExpress.Utils.DefaultBoolean.False;
                grid.FilterChanged += this.AccountingTurnoversCardIndexView_FilterChanged;
                grid.StartSorting += this.AccountingTurnoversCardIndexView_StartSorting;
                grid.AfterCollectionLoaded += this.CardIndexGridControl_AfterCollectionLoaded;
                grid.View.ShowFilterPopup += this.View_ShowFilterPopup;
                // One TextEditSettings instance is shared by all eight amount columns. "{0:N}"
                // uses the current culture's number format, so in en-US 1234.5 shows as
                // "1,234.50".
                TextEditSettings textEdit = new TextEditSettings {
                    DisplayFormat = "{0:N}",
                };
                grid.Columns[debitOpeningBalance].EditSettings = textEdit;
                grid.Columns[creditOpeningBalance].EditSettings = textEdit;
                grid.Columns[debitAmount].EditSettings = textEdit;
                grid.Columns[creditAmount].EditSettings = textEdit;
                grid.Columns[debitAmountYTD].EditSettings = textEdit;
                grid.Columns[creditAmountYTD].EditSettings = textEdit;
                grid.Columns[debitBalance].EditSettings = textEdit;
                grid.Columns[creditBalance].EditSettings = textEdit;
            }
        }

        /// <summary>
        /// Only records that a popup opened; the flag is consumed by
        /// CardIndexGridControl_AfterCollectionLoaded.
        /// </summary>
        private void View_ShowFilterPopup(object sender, FilterPopupEventArgs e) {
            this.isFilterVisible = true;
        }

        private void CardIndexGridControl_AfterCollectionLoaded() {
            // Example: the user opens a filter popup and the data reloads. The flag is true, so
            // focus stays on the popup, and the reset below lets the next reload focus the grid
            // again.
            if (this.isFilterVisible == false) {
                this.CardIndexGrid.SetFocus();
            }

            this.isFilterVisible = false;
        }

        /// <summary>
        /// Acts only when Account is among the sorted columns, and keeps Sort0 to Sort5 sorted in
        /// the same direction as Account.
        /// </summary>
        private void AccountingTurnoversCardIndexView_StartSorting(object sender, RoutedEventArgs e) {
            if (this.CardIndexGrid is CardIndexGridControl grid) {
                if (grid.SortInfo.Any(x => x.FieldName == account)) {
                    if (grid.SortInfo.Any(x => x.FieldName == "Sort0")) {
                        // Case 1: Sort0 is already sorted but in a different direction from
                        // Account. The Account order is copied to all six Sort columns and the
                        // method returns. If the directions already match, nothing changes.
                        if (!grid.Columns.GetColumnByFieldName(account).SortOrder.Equals(grid.Columns.GetColumnByFieldName("Sort0").SortOrder)) {
                            grid.Columns.GetColumnByFieldName("Sort0").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort1").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort2").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort3").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort4").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                            grid.Columns.GetColumnByFieldName("Sort5").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                            return;
                        }
                    }

                    // Case 2: Sort0 is not sorted. Sort0 to Sort5 and then Account each get
                    // SortIndex equal to the current SortInfo.Count, which places each one after
                    // the columns already sorted, in that order and with Account's direction.
                    if (!grid.SortInfo.Any(x => x.FieldName == "Sort0")) {
                        grid.Columns.GetColumnByFieldName("Sort0").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort0").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort1").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort1").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort2").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort2").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort3").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort3").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort4").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort4").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                        grid.Columns.GetColumnByFieldName("Sort5").SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName("Sort5").SortOrder = grid.Columns.GetColumnByFieldName(account).SortOrder;
                        grid.Columns.GetColumnByFieldName(account).SortIndex = grid.SortInfo.Count;
                    }
                }
            }
        }

        // sortowanie musi być tutaj a nie w XAML, żeby zadziałało ZAWSZE na pierwsze otwarcie widoku
        private void AddFirstSortingToGrid() {
            // The IsFirstOpen guard means later filter changes keep whatever sort the user has
            // chosen.
            if (this.CardIndexGrid is CardIndexGridControl grid && this.IsFirstOpen) {
                grid.Columns.GetColumnByFieldName("Sort0").SortIndex = 0;
                grid.Columns.GetColumnByFieldName("Sort1").SortIndex = 1;
                grid.Columns.GetColumnByFieldName("Sort2").SortIndex = 2;
                grid.Columns.GetColumnByFieldName("Sort3").SortIndex = 3;
                grid.Columns.GetColumnByFieldName("Sort4").SortIndex = 4;
                grid.Columns.GetColumnByFieldName("Sort5").SortIndex = 5;
                // Account goes after every sort already in SortInfo, which here includes Sort0 to
                // Sort5 at indices 0 to 5.
                grid.Columns.GetColumnByFieldName(account).SortIndex = grid.SortInfo.Count;
                this.IsFirstOpen = false;
            }
        }

        private void AccountingTurnoversCardIndexView_Loaded(object sender, RoutedEventArgs e) {
            // Each period becomes an element with Shortcut in "yyyy-MM" and Title in "MM-yyyy"
            // form. For example, a period in the third month gives Shortcut yyyy-03 and Title
            // 03-yyyy.
            short year = this.dateProvider.GetCurrentYearId();
            IEnumerable<DateTime> periods = new ObservableCollection<DateTime>(this.periodRepository.ReadFinancialPeriods(year));
            List<DictionaryElement> items = new List<DictionaryElement>();
            foreach (DateTime period in periods) {
                items.Add(
                        new DictionaryElement {
                            Shortcut = period.ToString("yyyy-MM"),
                            Title = period.ToString("MM-yyyy")
                        });
            }

            // CreateOrUpdate under a fixed name, so repeated Loaded events replace the dictionary
            // instead of adding a second one.
            this.memoryElementsRepository.CreateOrUpdateDictionary("PeriodsDictionary", items);
        }

        private void AddSummariesToGrid() {
            if (this.CardIndexGrid is CardIndexGridControl grid) {
                // Cleared first so that calls on every filter change do not pile up duplicate
                // summary items.
                grid.TotalSummary.Clear();
                // The display format has no placeholder, so the Account summary shows the literal
                // label instead of the row count.
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Count, account).DisplayFormat = "Suma";
                // The eight amount sums use the same "{0:N}" format as the cells set in
                // InitializeGridParameters.
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, debitOpeningBalance).DisplayFormat = "{0:N}";
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, creditOpeningBalance).DisplayFormat = "{0:N}";
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, debitAmount).DisplayFormat = "{0:N}";
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, creditAmount).DisplayFormat = "{0:N}";
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, debitAmountYTD).DisplayFormat = "{0:N}";
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, creditAmountYTD).DisplayFormat = "{0:N}";
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, debitBalance).DisplayFormat = "{0:N}";
                grid.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, creditBalance).DisplayFormat = "{0:N}";
            }
        }

        /// <summary>
        /// Summaries are rebuilt first, then the one-time default sort is applied; after the first
        /// call only the summary rebuild has any effect.
        /// </summary>
        private void AccountingTurnoversCardIndexView_FilterChanged(object sender, RoutedEventArgs e) {
            this.AddSummariesToGrid();
            this.AddFirstSortingToGrid();
        }

        /// <summary>
        /// Zwalnia instancję
        /// </summary>
        public override void ClosingFrame() {
            // The null check covers a view whose registry was never set; in that case no number
            // was taken, so there is nothing to release.
            this.instancesRegistry?.Decrement(this.myInstanceNumber);
            // Usunięcie danych z parametrów filtru zanim zamknięte zostanie okno
            this.filterManager.RemoveParametersFor(this);
            // Looks up the parameters window by its Name among the application's open windows and
            // closes it if one is found.
            var window = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.Name == "AccountingTurnoverParameters");
            if (window != null) {
                window.Close();
            }

            // The base close runs last, after this view's registrations and its parameters window
            // have been released.
            base.ClosingFrame();
        }

        #endregion Private methods
    }
}
