/*
 * Sets up a card index of accounting turnovers per month and adjusts its grid, instance counting
 * and closing behaviour. The constructor wires the view model and injected services into the
 * shared card index control, then configures the grid once that control exists. Two grid events
 * share the isFilterVisible flag to decide whether the grid takes focus after a reload. On Loaded,
 * the financial periods of the current year are written into an in-memory dictionary. Closing
 * gives back the instance number and closes any open parameters window.
 */
using DevExpress.Printing;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using Prism.Events;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Import;
using Sage.PL.FK.Api.ViewLayer.ToolTips;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using System.Collections.ObjectModel;
using Sage.PL.App.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.FK.Api.DTO.AccountingTurnoverPerMonth;
using Sage.PL.FK.Api.DTO.Period;
using Sage.PL.FK.ViewLayer.ToolTips;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Zinterpretowana logika dla AccountingTurnoversPerMonthCardIndexView.xaml
    /// </summary>
    public partial class AccountingTurnoversPerMonthCardIndexView : CardIndexView, IUniqueElement, IClosingFrame
    {
        private IEventAggregator eventAggregator;
        private IAccountingTurnoversPerMonthCardIndexRepository accountingTurnoversPerMonthCardIndexRepository;
        private readonly IDateProvider dateProvider;
        private readonly IPeriodRepository periodRepository;
        private readonly IMemoryElementsRepository memoryElementsRepository;
        private IInstancesRegistry instancesRegistry;
        /// <summary>
        /// Number handed out by the instances registry when it is assigned, and given back in
        /// ClosingFrame.
        /// </summary>
        private int myInstanceNumber;
        private AccountingTurnoversPerMonthCardIndexViewModel viewModel;
        /// <summary>
        /// Set when a column filter popup opens and cleared after the next collection load, so that
        /// load does not move focus away from the popup.
        /// </summary>
        private bool isFilterVisible;

        /// <summary>
        /// Grid column names that receive the shared numeric display format in
        /// InitializeGridParameters.
        /// </summary>
        private static string DebitAmount = "DebitAmount";
        private static string CreditAmount = "CreditAmount";
        private static string DebitAmountYTD = "DebitAmountYTD";
        private static string CreditAmountYTD = "CreditAmountYTD";
        private static string DebitBalance = "DebitBalance";
        private static string CreditBalance = "CreditBalance";


        /// <summary>
        /// The order matters: the card index control is initialized before the grid is configured,
        /// and the identifier is copied from the control into the view model before the UniqueId
        /// setter spreads it further.
        /// </summary>
        public AccountingTurnoversPerMonthCardIndexView(AccountingTurnoversPerMonthCardIndexViewModel viewModel, LayoutManagerViewModel layoutManagerViewModel, ISettingsService settingsService, ICardIndexIdentifiersRepository identifiersRepository, ICommonLayoutSettingsService layoutSettingsService, IShellNavigator shellNavigator, IShowMessage showMessageService, IEventAggregator eventAggregator, ISearchColumnFilter searchColumnFilter, IAccountingTurnoversPerMonthCardIndexRepository accountingTurnoversPerMonthCardIndexRepository, IDateProvider dateProvider, IPeriodRepository periodRepository, IMemoryElementsRepository memoryElementsRepository) : base(viewModel)
        {
            InitializeComponent();
            this.accountingTurnoversPerMonthCardIndexRepository = accountingTurnoversPerMonthCardIndexRepository;
            this.dateProvider = dateProvider;
            this.periodRepository = periodRepository;
            this.memoryElementsRepository = memoryElementsRepository;
            this.viewModel = viewModel;
            this.Initialize(this.CardIndexControl, showMessageService);
            layoutManagerViewModel.IsFilterToggleSwitchVisible = true;
            // The control's identifier is assigned to the view model, and then the UniqueId setter
            // writes it back to the control, the grid and the view model, so all three hold the
            // same value.
            this.UniqueId = viewModel.UniqueId = CardIndexControl.UniqueId;
            // The clipboard copier gets this view, the view model's source, the repository and the
            // size value 16384.
            this.CardIndexControl.Initialize(viewModel, layoutManagerViewModel, settingsService, identifiersRepository, layoutSettingsService, shellNavigator,
                new ResourceDictionary() { Source = new Uri("pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml") }, showMessageService, searchColumnFilter: searchColumnFilter,
                cardIndexClipboardCopier: new AccountingTurnoversPerMonthClipBoardCopier(this, viewModel.Source, accountingTurnoversPerMonthCardIndexRepository, 16384));
            // Exports write the default numeric value instead of empty cells, and they cover only
            // the selected rows.
            this.CardIndexControl.UseExportDefaultNumericValueInsteadOfNull = true;
            this.CardIndexControl.ExportSelectedRowsOnly = true;
            this.eventAggregator = eventAggregator;
            this.Loaded += this.AccountingTurnoversPerMonthCardIndexView_Loaded;
            InitializeGridParameters();
        }

        private void InitializeGridParameters()
        {
            // If the grid is not a CardIndexGridControl, this whole setup is skipped, including
            // the focus handling and the column formats.
            var grid = this.CardIndexGrid as CardIndexGridControl;
            if (grid != null)
            {
                grid.SelectionMode = MultiSelectMode.None;
                grid.View.NavigationStyle = GridViewNavigationStyle.Row;
                grid.View.ShowTotalSummary = true;
                grid.View.IsTotalSummaryMenuEnabled = false;
                grid.View.AllowFilterEditor = DevExpress.Utils.DefaultBoolean.False;
                grid.View.ShowSearchPanelMode = ShowSearchPanelMode.Never;
                grid.AfterCollectionLoaded += CardIndexGridControl_AfterCollectionLoaded;
                grid.View.ShowFilterPopup += View_ShowFilterPopup;
                // One TextEditSettings instance is shared by all six amount columns. The "N"
                // format shows thousands separators and the current culture's default number of
                // decimals.
                var spinEditSetting = new DevExpress.Xpf.Editors.Settings.TextEditSettings {DisplayFormat = "{0:N}"};
                grid.Columns[DebitAmount].EditSettings = spinEditSetting;
                grid.Columns[CreditAmount].EditSettings = spinEditSetting;
                grid.Columns[DebitAmountYTD].EditSettings = spinEditSetting;
                grid.Columns[CreditAmountYTD].EditSettings = spinEditSetting;
                grid.Columns[DebitBalance].EditSettings = spinEditSetting;
                grid.Columns[CreditBalance].EditSettings = spinEditSetting;
            }

        }

        public string UniqueId
        {
            get => viewModel.UniqueId;
            set
            {
                // A single chained assignment keeps the control, the grid (through IUniqueElement)
                // and the view model in sync. The getter reads only the view model.
                this.CardIndexControl.UniqueId = ((IUniqueElement)this.CardIndexGrid).UniqueId = viewModel.UniqueId = value;
            }
        }

        private void View_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            isFilterVisible = true;
        }

        /// <summary>
        /// For example, if a filter popup opens and a reload follows, the flag is true, so focus is
        /// not taken, and the flag is reset. The next plain reload then focuses the grid again.
        /// </summary>
        private void CardIndexGridControl_AfterCollectionLoaded()
        {
            if (!isFilterVisible)
            {
                this.CardIndexGrid.SetFocus();
            }
            isFilterVisible = false;
        }

        /// <summary>
        /// Runs on every Loaded event, and each run calls CreateOrUpdateDictionary with the same
        /// "PeriodsDictionary" key.
        /// </summary>
        private void AccountingTurnoversPerMonthCardIndexView_Loaded(object sender, RoutedEventArgs e)
        {
            var currentYearId = this.dateProvider.GetCurrentYearId();
            var periodList = new ObservableCollection<DateTime>(this.periodRepository.ReadFinancialPeriods(currentYearId));
            var dictionaryElements = new List<DictionaryElement>();
            foreach (var period in periodList)
            {
                // Each period yields a Shortcut in year-month order and a Title in month-year
                // order. For example, month 3 gives a Shortcut ending in "-03" and a Title
                // starting with "03-".
                dictionaryElements.Add(new DictionaryElement { Shortcut = period.ToString("yyyy-MM"), Title = period.ToString("MM-yyyy") });
            }
            this.memoryElementsRepository.CreateOrUpdateDictionary("PeriodsDictionary", dictionaryElements);
        }

        /// <summary>
        /// The registry can only be set; a second assignment throws. The first one takes an
        /// instance number by calling Increment.
        /// </summary>
        public IInstancesRegistry InstancesRegistry
        {
            set
            {
                if (this.instancesRegistry == null)
                {
                    this.instancesRegistry = value;
                    this.myInstanceNumber = this.instancesRegistry.Increment();
                }
                else
                {
                    throw new Exception("Rejestr instancji został już określony");
                }
            }
        }

        /// <summary>
        /// The instance number is given back before the parameters window, found by its Name, is
        /// closed. The base class's closing logic runs last.
        /// </summary>
        public override void ClosingFrame()
        {
            this.instancesRegistry?.Decrement(this.myInstanceNumber);
            //zamknij okno z parametrami jeżeli jest otwarte
            Window toCloseWindow = Application.Current.Windows.OfType<Window>()
                 .FirstOrDefault(x => x.Name == "AccountingTurnoverPerMonthParameters");
            if (toCloseWindow != null)
            {
                toCloseWindow.Close();
            }
            base.ClosingFrame();
        }
    }
}
