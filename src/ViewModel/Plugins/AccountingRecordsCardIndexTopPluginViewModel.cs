/*
 * Side-bar plugin for the accounting-records card index that shows the current report parameters
 * and lets the user pick a currency that narrows the grid filter. SubscribeSignals wires two event
 * handlers, and both accept only events whose unique id matches this instance (the first event
 * seen sets that id). OnFilterApplied caches the parameters XML and the base filter string, then
 * resolves the currency. Setting AccountingRecordsCurrency rebuilds ActiveFilter in
 * SetCurrencyFilter and publishes side-bar events. The display properties parse the filter
 * manager's parameter string again on every read, and the private currency setter writes the
 * chosen shortcut back to that manager as an external parameter.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid;
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.Users.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    /// <summary>
    /// Column-total summary event that also carries a string id through IUniqueElement, so
    /// subscribers can match it to one card-index instance.
    /// </summary>
    public class UniqueColumnTotalSummaryChangedEvent<T> : ColumnTotalSummaryChangedEvent<T>, IUniqueElement
    {
        /// <summary>
        /// Public backing field for UniqueId, so the id can be changed either here or through the
        /// property.
        /// </summary>
        public string uid;

        public string UniqueId
        {
            get
            {
                return this.uid;
            }
            set
            {
                this.uid = value;
            }
        }

        /// <summary>
        /// Passes the column-to-amount summary to the base event and stores ue as the id.
        /// </summary>
        public UniqueColumnTotalSummaryChangedEvent(string ue, Dictionary<string, decimal> columnsSummary) : base(columnsSummary)
        {
            this.uid = ue;
        }
    }
    public class AccountingRecordsCardIndexTopPluginViewModel : ViewModelBase, ICardIndexPlugin<AccountingRecordsCardIndexDTO>, ICardIndexPlugin, IUniqueElement
    {
        private readonly IAccountingRecordsCardIndexFilterManager filterModelManager;
        private readonly IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService;
        private IAccountingRecordsViewUIService accountingRecordsViewUIService;
        private ICurrencyRepository currencyRepository;
        /// <summary>
        /// Sentinel currency Ids handled by SetCurrencyFilter: -2 keeps the base filter unchanged,
        /// and -1 limits rows to currencies whose Id is positive.
        /// </summary>
        private const int allCurrencies = -2;
        private const int allForeignCurrencies = -1;
        /// <summary>
        /// While this is empty, events from any sender are accepted. The first filter-applied or
        /// window-loaded event stores its id here, and after that only events with that id are
        /// handled.
        /// </summary>
        private string uidSensivity = string.Empty;

        /// <summary>
        /// Read from the OpenFromTurnovers element of the parameters XML.
        /// SetCurrencyFilterFromTurnovers sets it back to false when an EXTCurrency element is
        /// present.
        /// </summary>
        bool OpenFromTurnovers;
        XDocument parametersDocument;
        /// <summary>
        /// Grid filter text without this plugin's currency criterion; SetCurrencyFilter ANDs the
        /// currency condition onto it.
        /// </summary>
        private string filterStringBase;

        public AccountingRecordsCardIndexTopPluginViewModel(
            IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService,
            IDeclarationsCardIndexFilterTextService filterTextService,
            IAccountingRecordsCardIndexFilterManager filterModelManager,
            IAccountingRecordsViewUIService accountingRecordsViewUIService,
            ICurrencyRepository currencyRepository)
        {
            this.accountingRecordsViewUIService = accountingRecordsViewUIService;
            this.declarationsChoosePeriodUIService = declarationsChoosePeriodUIService;
            this.filterModelManager = filterModelManager;
            this.currencyRepository = currencyRepository;
            // Order matters: currencyRepository must already be set because AllCurrencies reads
            // it. The private setter also pushes the Currency external parameter, which needs
            // filterModelManager to be assigned first.
            this.accountingRecordsCurrency = AllCurrencies[0];
            this.InitializeCommands();
        }

        public string UniqueId
        {
            get { return this.uidSensivity; }
            set { this.uidSensivity = value; }
        }

        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            // Both subscriptions are local and run on the publisher's thread. The predicate lets
            // every event through while uidSensivity is empty.
            this.SignalManager.Subscribe<UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO>>(new System.Action<UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO>>(this.OnFilterApplied), arg => string.IsNullOrEmpty(this.uidSensivity) || arg.UniqueId == this.uidSensivity, EventPubSubScope.Local, ThreadOption.PublisherThread, false);
            // Only windows named AccountingRecordParameters are handled, and only to capture the
            // instance id.
            this.SignalManager.Subscribe<UniqueWindowLoadedEvent>(new System.Action<UniqueWindowLoadedEvent>(this.OnParametersWindowLoaded), arg => (string.IsNullOrEmpty(this.uidSensivity) || arg.UniqueId == this.uidSensivity) && arg.Name == "AccountingRecordParameters", EventPubSubScope.Local, ThreadOption.PublisherThread, false);
        }

        private void OnFilterApplied(UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO> obj)
        {
            if (string.IsNullOrEmpty(uidSensivity))
            {
                this.uidSensivity = obj.UniqueId;
            }
            if (this.filterModelManager.ContainsParametersFor(obj))
            {
                // The first parameters are cached as they arrive. Later ones replace the cache
                // only when no external currency is set, or when their EXTCurrency differs from
                // it. Example: with an external currency of EUR, a new document whose EXTCurrency
                // is USD replaces the cache, while one with EUR keeps the old one.
                if (parametersDocument == null)
                {
                    parametersDocument = this.filterModelManager.GetParametersFor(obj).GetXDocument();
                }
                else
                {
                    if (ExtAccountingRecordsCurrency != null && filterModelManager.GetParametersFor(obj).GetXDocument().Root.Element("EXTCurrency") != null
                        && !ExtAccountingRecordsCurrency.Shortcut.Equals(filterModelManager.GetParametersFor(obj).GetXDocument().Root.Element("EXTCurrency").Value))
                    {
                        parametersDocument = filterModelManager.GetParametersFor(obj).GetXDocument();
                    }
                    if (ExtAccountingRecordsCurrency == null)
                    {
                        parametersDocument = this.filterModelManager.GetParametersFor(obj).GetXDocument();
                    }
                }
            }

            // If the manager never held parameters for this event, parametersDocument is still
            // null here and the flag becomes false.
            OpenFromTurnovers = SetOpenFromTurnovers(parametersDocument);
            this.filterStringBase = obj.FilterString;
            // Must run after the line above, because finding an EXTCurrency here sets
            // ExtAccountingRecordsCurrency and clears OpenFromTurnovers again.
            this.SetCurrencyFilterFromTurnovers();
            // The setter ignores null, so when OpenFromTurnovers is set but there is no external
            // currency, the current currency stays. Otherwise the fallback is the first list
            // entry.
            if (OpenFromTurnovers)
            {
                this.AccountingRecordsCurrency = this.ExtAccountingRecordsCurrency;
            }
            else
            {
                if(this.ExtAccountingRecordsCurrency != null)
                {
                    this.AccountingRecordsCurrency = this.ExtAccountingRecordsCurrency;
                }
                else
                {
                    this.AccountingRecordsCurrency = this.AllCurrencies[0];
                }
                
            }

            // These getters parse the parameters again when read, so raising change notices is
            // enough to refresh the bound labels.
            this.OnPropertyChanged(nameof(ActualAccountText));
            this.OnPropertyChanged(nameof(ActualPeriodValue));
            this.OnPropertyChanged(nameof(ActualPeriodText));
            this.OnPropertyChanged(nameof(ComponentsBOValue));
            this.OnPropertyChanged(nameof(OffsetAccountsValue));
            this.OnPropertyChanged(nameof(RecordFeaturesValue));
            this.OnPropertyChanged(nameof(AccountingRecordsCurrency));
        }

        private void OnParametersWindowLoaded(UniqueWindowLoadedEvent obj)
        {
            if (string.IsNullOrEmpty(uidSensivity))
            {
                this.uidSensivity = obj.UniqueId;
            }
        }

        /// <summary>
        /// Returns false when there is no document or no OpenFromTurnovers element. Otherwise
        /// Convert.ToBoolean takes "true" or "false" in any letter case and throws FormatException
        /// for other text.
        /// </summary>
        private bool SetOpenFromTurnovers(XDocument xDocument)
        {
            if (xDocument != null)
            {
                var openFromTurnovers = xDocument.Root.Element("OpenFromTurnovers") == null ? null : xDocument.Root.Element("OpenFromTurnovers").Value.ToString();

                if (openFromTurnovers != null)
                {
                    return Convert.ToBoolean(openFromTurnovers);
                }
            }
            return false;
        }

        /// <summary>
        /// No default value is applied, and changes to the card-index filter are ignored.
        /// </summary>
        public bool SetDefaultValue() => false;
        public void CardIndexFilterChanged()
        {

        }

        private void InitializeCommands()
        {
            this.OpenParametersDialogCommand = new DelegateCommand(this.OpenParametersDialog);
        }

        public ICommand OpenParametersDialogCommand { get; set; }

        /// <summary>
        /// Passes this plugin so the parameters dialog works on this instance's parameter set.
        /// </summary>
        private void OpenParametersDialog()
        {
            this.accountingRecordsViewUIService.ShowAccountingRecordsParameters(this);
        }

        public string ActualAccountText
        {
            get
            {
                // An empty or null string means no parameters exist for this plugin yet, so the
                // label is blank. Once parameters exist, a missing Account element throws.
                string filterValues = this.filterModelManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(filterValues))
                {
                    return string.Empty;
                }

                var actualAccount = filterValues.GetXDocument().Root.Element("Account").Value.ToString();
                // Long accounts are cut for display. A 45-character account becomes its first 40
                // characters followed by "[...]".
                actualAccount = actualAccount.Length > 40 ? actualAccount.Substring(0, 40) + "[...]" : actualAccount;

                // Empty Account text shows the "-----" placeholder instead of a blank.
                if (!string.IsNullOrEmpty(actualAccount))
                {
                    return actualAccount;
                }

                return "-----";
            }
        }

        public string ActualPeriodText
        {
            get
            {
                string filterValues = this.filterModelManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(filterValues))
                {
                    return string.Empty;
                }

                // The Date element's text has every "ą" replaced with "a", and ": " is appended,
                // so text X becomes "X: ".
                string actualPeriod = filterValues.GetXDocument().Root.Element("Date").Value.ToString().Replace("ą","a");
                
                return String.Format("{0}: ", actualPeriod);
            }
        }

        public string ActualPeriodValue
        {
            get
            {
                string filterValues = this.filterModelManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(filterValues))
                {
                    return string.Empty;
                }

                // All four elements must exist. Buffer and the amounts flag go through bool.Parse,
                // and the dates through DateTime.Parse with the current culture, so a missing or
                // malformed value throws. Dates print as dd-MM-yyyy. A false flag leaves an empty
                // slot, so trailing spaces remain.
                XDocument xDocument = filterValues.GetXDocument();
                bool buf = bool.Parse(xDocument.Root.Element("Buffer").Value.ToString());
                DateTime dtFrom = DateTime.Parse(xDocument.Root.Element("PeriodFrom").Value.ToString());
                DateTime dtTo = DateTime.Parse(xDocument.Root.Element("PeriodTo").Value.ToString());
                bool add = bool.Parse(xDocument.Root.Element("AddAmountsAccountedForFinancialResultAccount").Value.ToString());
                return String.Format("od {0} do {1} {2} {3}", dtFrom.ToString("dd-MM-yyyy"), dtTo.ToString("dd-MM-yyyy"), buf ? "z buforem" : "", add ? "z kwotami wyksięgowanymi na konto \"Wynik Finansowy\"" : "");
            }
        }

        public string ComponentsBOValue
        {
            get
            {
                string filterValues = this.filterModelManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(filterValues))
                {
                    return string.Empty;
                }

                // Yields "tak" for true and "nie" for false. The element must exist and hold a
                // parsable boolean. The two getters that follow work the same way.
                bool showComponentsBO = bool.Parse(filterValues.GetXDocument().Root.Element("ShowComponentsBO").Value.ToString());
                return String.Format("{0}", showComponentsBO ? "tak" : "nie");
            }
        }

        public string OffsetAccountsValue
        {
            get
            {
                string filterValues = this.filterModelManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(filterValues))
                {
                    return string.Empty;
                }

                bool showOffsetAccounts = bool.Parse(filterValues.GetXDocument().Root.Element("ShowOffsetAccounts").Value.ToString());
                return String.Format("{0}", showOffsetAccounts ? "tak" : "nie");
            }
        }

        public string RecordFeaturesValue
        {
            get
            {
                string filterValues = this.filterModelManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(filterValues))
                {
                    return string.Empty;
                }

                bool showRecordFeatures = bool.Parse(filterValues.GetXDocument().Root.Element("ShowRecordFeatures").Value.ToString());
                return String.Format("{0}", showRecordFeatures ? "tak" : "nie");
            }
        }

        /// <summary>
        /// The plugin always docks at the bottom right of the card index.
        /// </summary>
        public PluginPlacement Placement
        {
            get
            {
                return PluginPlacement.BottomRight;
            }
        }

        /// <summary>
        /// Grid set by the host. SetCurrencyFilter tests it as a DevExpress DataControlBase and as
        /// a BaseGridControl.
        /// </summary>
        private ICardIndexGrid selectionViewModel;
        public ICardIndexGrid SelectionViewModel
        {
            get { return this.selectionViewModel; }
            set { this.selectionViewModel = value; }
        }

        public Guid Guid { get; } = Guid.NewGuid();

        /// <summary>
        /// Any read throws NotSupportedException.
        /// </summary>
        public decimal SortIndex
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Holds the filter built by SetCurrencyFilter and is sent with SideBarFilterChangedEvent.
        /// </summary>
        private string activeFilter;
        public string ActiveFilter
        {
            get { return this.activeFilter; }
            set { this.activeFilter = value; }
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public string DragDropTag { get; set; }

        public void SideBarSelected(ICardIndexPlugin other) { }

        /// <summary>
        /// External currency taken from the EXTCurrency parameter. It is preferred over the first
        /// list entry when no currency is chosen.
        /// </summary>
        public Currency ExtAccountingRecordsCurrency;
        private Currency aTCurrency;
        /// <summary>
        /// Every assignment, even of the same value, writes the Currency external parameter: the
        /// shortcut, or an empty string for null.
        /// </summary>
        private Currency accountingRecordsCurrency
        {
            get
            {
                return this.aTCurrency;
            }
            set
            {
                this.aTCurrency = value;
                filterModelManager?.AddExternalParameterTo(this, "Currency", this.aTCurrency == null ? string.Empty : this.accountingRecordsCurrency.Shortcut);
            }
        }
        public Currency AccountingRecordsCurrency
        {
            get
            {
                // Falls back from the chosen currency to the external one and then to the first
                // list entry. Because it assigns through the private setter, every read pushes the
                // parameter to the filter manager again.
                this.accountingRecordsCurrency = this.accountingRecordsCurrency != null ? this.accountingRecordsCurrency : this.ExtAccountingRecordsCurrency != null ? this.ExtAccountingRecordsCurrency : this.AllCurrencies[0];
                return this.accountingRecordsCurrency;
            }
            set
            {
                // Null is ignored, and assigning the current currency again does not rebuild the
                // filter or raise a change notice.
                if (this.accountingRecordsCurrency != value && value != null)
                {
                    this.accountingRecordsCurrency = value;

                    this.SetCurrencyFilter();

                    this.OnPropertyChanged("AccountingRecordsCurrency");
                }
            }
        }

        /// <summary>
        /// Reads parameters for this plugin, not for the event. When EXTCurrency is present, its
        /// shortcut is looked up in a freshly read list. If no shortcut matches, FindIndex returns
        /// -1 and the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        private void SetCurrencyFilterFromTurnovers()
        {
            if (!String.IsNullOrEmpty(this.filterModelManager.GetParametersFor(this)))
            {
                var xDocument = this.filterModelManager.GetParametersFor(this).GetXDocument();

                if (xDocument != null)
                {
                    var currency = xDocument.Root.Element("EXTCurrency") == null ? null : xDocument.Root.Element("EXTCurrency").Value.ToString();

                    if (currency != null)
                    {
                        ExtAccountingRecordsCurrency = AllCurrencies[AllCurrencies.FindIndex(x => x.Shortcut == currency)];
                        this.OpenFromTurnovers = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds ActiveFilter from filterStringBase and the selected currency, then announces it
        /// to the card index.
        /// </summary>
        private void SetCurrencyFilter()
        {
            ICardIndexGrid gridViewModel = this.SelectionViewModel;
            DataControlBase datagrid = gridViewModel as DataControlBase;

            // The grid's Currency column filter is removed and the remaining text becomes the new
            // base, so criteria from an earlier currency choice are not stacked.
            if (datagrid != null && !String.IsNullOrWhiteSpace(datagrid.FilterString))
            {
                datagrid.ClearColumnFilter("Currency");
                this.filterStringBase = datagrid.FilterString;
            }
            // The Id values allCurrencies and allForeignCurrencies come from the list returned by
            // ReadAllWithAllAndPln.
            switch (this.AccountingRecordsCurrency.Id)
            {
                // The all-currencies entry applies the base filter alone.
                case allCurrencies:
                    {
                        this.ActiveFilter = this.filterStringBase;
                        break;
                    }
                case allForeignCurrencies:
                    {
                        // Single quotes are doubled for the criteria language. Shortcuts EUR and
                        // O'X give EUR', 'O''X, which becomes [Currency] IN ('EUR', 'O''X') after
                        // wrapping.
                        var CurrencyShortcuts = string.Join("', '", AllCurrencies.Where(x => x.Id > 0).Select(y => y.Shortcut?.Replace("'", "''")).ToArray());
                        this.ActiveFilter = (CriteriaOperator.Parse(this.filterStringBase) & CriteriaOperator.Parse("[Currency] IN ('" + CurrencyShortcuts + "')")).ToString();
                        break;
                    }
                default:
                    {
                        // This is a plain substring test: if the base text already contains the
                        // shortcut (and it is not "Wszystkie"), it is reused as is, with no second
                        // equality added.
                        if (this.filterStringBase.Contains(AccountingRecordsCurrency.Shortcut) && AccountingRecordsCurrency.Shortcut != "Wszystkie")
                        {
                            this.ActiveFilter = this.filterStringBase;
                        }
                        else
                        {
                            // Otherwise the base filter is ANDed with [Currency] = 'shortcut',
                            // with quotes doubled as above.
                            this.ActiveFilter = (CriteriaOperator.Parse(this.filterStringBase) & CriteriaOperator.Parse(string.Format("[{0}] = '{1}'", "Currency", this.accountingRecordsCurrency.Shortcut?.Replace("'", "''")))).ToString();
                        }
                        break;
                    }
            }

            // The selected event is always published. The filter-changed event goes out only when
            // the grid is a BaseGridControl with a QueryableSource.
            this.SignalManager?.Publish(new SideBarSelectedEvent(this));

            if (this.SelectionViewModel is Sage.PL.Common.Controls.BaseGridControl gridControl)
            {
                if (gridControl.QueryableSource != null)
                {
                    this.SignalManager?.Publish(new SideBarFilterChangedEvent(this, this.ActiveFilter));
                }
            }
        }

        /// <summary>
        /// Each read calls the repository again. Index 0 serves as the default currency throughout.
        /// </summary>
        public List<Currency> AllCurrencies
        {
            get
            {
                return currencyRepository.ReadAllWithAllAndPln();
            }
        }
        /// <summary>
        /// Maps the interface's SignalManager onto the base view-model property, so the manager set
        /// by the host is the one used in SubscribeSignals and SetCurrencyFilter.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager { get => base.SignalManager; set => base.SignalManager = value; }
    }
}
