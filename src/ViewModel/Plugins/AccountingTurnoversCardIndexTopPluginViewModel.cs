/*
 * Backs a side-bar card-index plugin that shows the accounting turnover parameters in force
 * (account kind, account, period, currency and flags). It reads them from an XML parameters string
 * that the filter manager keeps for this plugin. It adopts a unique id from the first matching
 * signal and afterwards handles only signals with that id. When a filter is applied it caches the
 * parameters XML, reads a one-shot OpenFromRecords flag and raises change notifications, so the
 * view re-reads getters that each re-parse the manager's parameters. Changing the currency or the
 * balance display mode publishes an event through the event aggregator.
 */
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
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Events;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml.Linq;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class AccountingTurnoversCardIndexTopPluginViewModel :
        ViewModelBase,
        ICardIndexPlugin<AccountingTurnoversTreeRow>, IUniqueElement
    {
        #region Services

        private readonly IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService;

        private IAccountingTurnoversViewUIService accountingTurnoversViewUIService;

        private IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository;
        private IAccountingTurnoversCardIndexFilterManager accountingTurnoversCardIndexFilterManager;
        private ICurrencyRepository currencyRepository;
        private IEventAggregator eventAggregator;

        #endregion Services

       

        #region Commands

        public ICommand OpenParametersDialogCommand { get; set; }

        #endregion Commands

        #region Unikalnosc

        /// <summary>
        /// Empty until the first accepted filter-applied or window-loaded signal supplies an id.
        /// While empty, the subscription predicates accept signals from any id.
        /// </summary>
        private string uidSensivity = String.Empty;
        /// <summary>
        /// Id filttra wysyłany i wychwytywany, aby  zapobiegać duplikacją plugnów bocznych 
        /// </summary>
        public string UniqueId
        {
            get
            {
                return uidSensivity;
            }
            set
            {
                uidSensivity = value;
            }
        }

        #endregion

        #region Properties

        private BalanceDisplayMode _selectedBalanceDisplayMode;

        /// <summary>
        /// Metoda pozwalająca na wybór trybu wyświetlania wartości.
        /// </summary>
        /// <value>The selected balance display mode.</value>
        public BalanceDisplayMode SelectedBalanceDisplayMode
        {
            get { return _selectedBalanceDisplayMode; }
            set
            {
                // Only a real change publishes, so re-assigning the same mode raises neither the
                // property change nor the event.
                if (_selectedBalanceDisplayMode != value)
                {
                    _selectedBalanceDisplayMode = value;
                    OnPropertyChanged("SelectedBalanceDisplayMode");
                    // The event carries UniqueId so that receivers can tell which card index the
                    // mode change belongs to.
                    eventAggregator.GetEvent<PubSubEvent<BalancesDisplayModeChangedEvent>>().Publish(new BalancesDisplayModeChangedEvent()
                    {  
                        UniqueId = UniqueId,
                        DisplayMode = _selectedBalanceDisplayMode
                    });
                }
            }
        }

        /// <summary>
        /// Evaluated on every read and not cached, so a bound view only refreshes it when
        /// OnFilterApplied raises the notification.
        /// </summary>
        public bool AreParametersSet => accountingTurnoversCardIndexFilterManager.ContainsParametersFor(this);

        #endregion Properties

        #region Initialization

        public AccountingTurnoversCardIndexTopPluginViewModel(IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService,
            Sage.PL.FK.Api.Interfaces.Services.IDeclarationsCardIndexFilterTextService filterTextService,
            IAccountingTurnoversViewUIService accountingTurnoversViewUIService,
            IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository,
            IAccountingTurnoversCardIndexFilterManager accountingTurnoversCardIndexFilterManager,
            ICurrencyRepository currencyRepository,
            IEventAggregator eventAggregator
            )
        {
            this.accountingTurnoversViewUIService = accountingTurnoversViewUIService;
            this.declarationsChoosePeriodUIService = declarationsChoosePeriodUIService;
            this.accountingTurnoversCardIndexRepository = accountingTurnoversCardIndexRepository;
            this.accountingTurnoversCardIndexFilterManager = accountingTurnoversCardIndexFilterManager;
            this.currencyRepository = currencyRepository;
            this.eventAggregator = eventAggregator;

            // Commands are created during construction, so bindings never see a null
            // OpenParametersDialogCommand.
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            OpenParametersDialogCommand = new DelegateCommand(OpenParametersDialog);
        }

        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            // The predicate passes every event while uidSensivity is empty, then only events whose
            // UniqueId equals it.
            SignalManager.Subscribe<UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>>(OnFilterApplied, (arg) => string.IsNullOrEmpty(uidSensivity) || arg.UniqueId == uidSensivity);
            // Besides the id check, only the window named "AccountingTurnoverParameters" is
            // handled.
            SignalManager.Subscribe<UniqueWindowLoadedEvent>(OnParametersWindowLoaded, (arg) => (string.IsNullOrEmpty(uidSensivity) || arg.UniqueId == uidSensivity) && arg.Name == "AccountingTurnoverParameters");
        }

        #endregion Initialization

        #region Signal handlers

        /// <summary>
        /// Cached copy of this plugin's parameters XML, used only to read and consume the
        /// OpenFromRecords flag.
        /// </summary>
        XDocument parametersDocument;
        /// <summary>
        /// When true, the next read of AccountingTurnoversCurrency first pulls the currency from
        /// the EXTCurrency parameter.
        /// </summary>
        private bool OpenFromRecords;
        private void OnFilterApplied(UniqueFilterAppliedEvent<AccountingTurnoversTreeRow> obj)
        {
            // The first accepted event fixes this plugin's id. Later events must match it to pass
            // the subscription predicate.
            if (string.IsNullOrEmpty(uidSensivity))
            {
                uidSensivity = obj.UniqueId;
            }
            if (accountingTurnoversCardIndexFilterManager.ContainsParametersFor(obj))
            {
                // The first applied filter fills the cache. After that the cache is replaced only
                // when ExtAccountingTurnoversCurrency is null, or when the new EXTCurrency differs
                // from its Shortcut. Example: with a cached Shortcut of "EUR", a new EXTCurrency
                // of "EUR" keeps the old document, whose OpenFromRecords was already consumed,
                // while "USD" replaces it.
                if (parametersDocument==null)
                {
                    parametersDocument = accountingTurnoversCardIndexFilterManager.GetParametersFor(obj).GetXDocument();
                }
                else
                {
                    if (ExtAccountingTurnoversCurrency != null)
                        if (accountingTurnoversCardIndexFilterManager.GetParametersFor(obj).GetXDocument().Root.Element("EXTCurrency") != null && !ExtAccountingTurnoversCurrency.Shortcut.Equals(accountingTurnoversCardIndexFilterManager.GetParametersFor(obj).GetXDocument().Root.Element("EXTCurrency").Value))
                            parametersDocument = accountingTurnoversCardIndexFilterManager.GetParametersFor(obj).GetXDocument();

                    if (ExtAccountingTurnoversCurrency == null)
                        parametersDocument = accountingTurnoversCardIndexFilterManager.GetParametersFor(obj).GetXDocument();
                }
            }
            // Reads and consumes the flag from the cached document. A later call on the same
            // cached document therefore yields false.
            OpenFromRecords = SetOpenFromRecords(parametersDocument);
            // These notifications make bound views re-run the getters below against the manager's
            // current parameters.
            OnPropertyChanged("AccountKind");
            OnPropertyChanged("ActualAccountText");
            OnPropertyChanged("ActualPeriodValue");
            OnPropertyChanged("AccountingTurnoversCurrency");
            OnPropertyChanged("ActualIncludeBOInTurnoversValue");
            OnPropertyChanged("ActualIncludeOffBalanceAccounts");
            OnPropertyChanged("AreParametersSet");
        }

        private void OnParametersWindowLoaded(UniqueWindowLoadedEvent obj)
        {
            if (string.IsNullOrEmpty(uidSensivity))
            {
                uidSensivity = obj.UniqueId;
            }
        }
        private bool SetOpenFromRecords(XDocument xDocument)
        {
            if (xDocument != null)
            {
                // A missing OpenFromRecords element leaves the result null, and the method returns
                // false.
                string result = xDocument.Root.Element("OpenFromRecords") == null ? null : xDocument.Root.Element("OpenFromRecords").Value.ToString();
                if (result != null)
                {
                    // Overwrites the flag in the cached document so that it takes effect only
                    // once. Example: "true" returns true, and the next call returns false.
                    xDocument.Root.Element("OpenFromRecords").Value = "false";
                    // Convert.ToBoolean accepts "true" or "false" in any letter case. Any other
                    // text throws FormatException.
                    return Convert.ToBoolean(result);
                }
            }
            return false;
        }
        #endregion Signal handlers

        public bool SetDefaultValue()
        {
            return false;
        }

        public void CardIndexFilterChanged()
        {
        }

        #region Commands delegate

        private void OpenParametersDialog()
        {
            accountingTurnoversViewUIService.ShowAccountingTurnoversParameters(this);
        }

        #endregion Commands delegate

        #region FiltersInfo

        public string AccountKind
        {
            get
            {
                // Null or empty parameters mean nothing is set yet, so the bound text is blank.
                string parametersFor = accountingTurnoversCardIndexFilterManager.GetParametersFor(this);
                if (String.IsNullOrEmpty(parametersFor))
                {
                    return String.Empty;
                }
                else
                {
                    var xDocument = parametersFor.GetXDocument();
                    // Returns the Kind element's text, or an empty string when that text is empty.
                    string result = xDocument.Root.Element("Kind").Value.ToString();
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }
        }

        public string ActualAccountText
        {
            get
            {
                string parametersFor = accountingTurnoversCardIndexFilterManager.GetParametersFor(this);
                if (String.IsNullOrEmpty(parametersFor))
                {
                    return String.Empty;
                }
                else
                {
                    var xDocument = parametersFor.GetXDocument();
                    string result = xDocument.Root.Element("Account").Value.ToString();
                    // Long account lists are shortened. Example: a 45-character text becomes its
                    // first 40 characters plus "[...]", 45 characters in all.
                    result = ((result.Length > 40) ? (result.Substring(0, 40) + "[...]") : result);

                    // The check runs after truncation, so only an empty Account element shows the
                    // "-----" placeholder.
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                    else
                    {
                        return "-----";
                    }
                }
            }
        }

        public string ActualPeriodValue
        {
            get
            {
                string parametersFor = accountingTurnoversCardIndexFilterManager.GetParametersFor(this);
                if (String.IsNullOrEmpty(parametersFor))
                {
                    return String.Empty;
                }
                var xDocument = parametersFor.GetXDocument();

                // Boolean.Parse and DateTime.Parse use the stored text as is. DateTime.Parse and
                // the "Y" year-month format follow the current culture.
                bool buffer = Boolean.Parse(xDocument.Root.Element("Buffer").Value.ToString());
                DateTime periodFromValue = DateTime.Parse(xDocument.Root.Element("PeriodFrom").Value.ToString());
                DateTime periodToValue = DateTime.Parse(xDocument.Root.Element("PeriodTo").Value.ToString());
                bool yearEndTransfer = Boolean.Parse(xDocument.Root.Element("YearEndTransfer").Value.ToString());
                // Unset flags leave their placeholders empty. Example: with both flags false the
                // result is "od <from> do <to>" followed by two trailing spaces.
                return string.Format("od {0} do {1} {2} {3}", periodFromValue.ToString("Y"), periodToValue.ToString("Y"), buffer ? "z buforem" : "", yearEndTransfer ? "z kwotami wyksięgowanymi na konto \"Wynik Finansowy\"" : "");
            }
        }

        public string ActualIncludeOffBalanceAccounts
        {
            get
            {
                string parametersFor = accountingTurnoversCardIndexFilterManager.GetParametersFor(this);
                if (String.IsNullOrEmpty(parametersFor))
                {
                    return String.Empty;
                }
                var xDocument = parametersFor.GetXDocument();
                bool isOffBalanceAccounts = Boolean.Parse(xDocument.Root.Element("OffBalanceAccounts").Value.ToString());
                // Maps the OffBalanceAccounts flag to "tak" or "nie".
                return string.Format("{0}", isOffBalanceAccounts ? "tak" : "nie");
            }
        }

        public string ActualIncludeBOInTurnoversValue
        {
            get
            {
                string parametersFor = accountingTurnoversCardIndexFilterManager.GetParametersFor(this);
                if (String.IsNullOrEmpty(parametersFor))
                {
                    return String.Empty;
                }
                var xDocument = parametersFor.GetXDocument();
                // Reads the IncludeBO flag and shows it as "tak" or "nie".
                bool includeBOInTurnoversValue = Boolean.Parse(xDocument.Root.Element("IncludeBO").Value.ToString());
                return string.Format("{0}", includeBOInTurnoversValue ? "tak" : "nie");
            }
        }

        #endregion FiltersInfo

        #region IUniqueElement implementation

        /// <summary>
        /// Assigned once per instance when it is constructed.
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();

        #endregion IUniqueElement implementation

        #region ICardIndexPlugin implementation

        public decimal SortIndex
        {
            get { throw new NotImplementedException(); }
        }

        private string activeFilter;

        public string ActiveFilter
        {
            get
            {
                return activeFilter;
            }
            set
            {
                activeFilter = value;
            }
        }

        public PluginPlacement Placement
        {
            // Fixes this plugin's placement to the side bar.
            get { return PluginPlacement.SideBar; }
        }

        private ICardIndexGrid selectionViewModel;

        public ICardIndexGrid SelectionViewModel
        {
            get
            {
                return selectionViewModel;
            }
            set
            {
                selectionViewModel = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public string DragDropTag { get; set; }

        public void SideBarSelected(ICardIndexPlugin other)
        {
            // Selecting the side bar refreshes only the period text.
            OnPropertyChanged("ActualPeriodValue");
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the base property, so the manager the
        /// host assigns here is the one SubscribeSignals subscribes on.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager
        {
            get { return base.SignalManager; }
            set { base.SignalManager = value; }
        }

        #endregion ICardIndexPlugin implementation

        #region Filters

        #region Currency

        /// <summary>
        /// Backing field for the private accountingTurnoversCurrency property.
        /// </summary>
        private Currency aTCurrency;
        /// <summary>
        /// Currency resolved from the EXTCurrency parameter by SetCurrencyFilter. OnFilterApplied
        /// compares its Shortcut when deciding whether to refresh the cache.
        /// </summary>
        public Currency ExtAccountingTurnoversCurrency;
        /// <summary>
        /// Each assignment also stores the currency Shortcut in the manager as the external
        /// "Currency" parameter. A null currency is stored as an empty string. Nothing is stored if
        /// the manager is null.
        /// </summary>
        private Currency accountingTurnoversCurrency
        {
            get { return aTCurrency; }
            set
            {
                aTCurrency = value;

                accountingTurnoversCardIndexFilterManager?.AddExternalParameterTo(this, "Currency", accountingTurnoversCurrency == null ? String.Empty : accountingTurnoversCurrency.Shortcut);
            }
        }

        /// <summary>
        /// ListScope ViewModel -> AccountingTurnoverParameters (Has same type as filterParameters with some additional Rules)
        /// </summary>
        public Currency AccountingTurnoversCurrency
        {
            get
            {
                // When the flag is set, SetCurrencyFilter assigns the public setter. That clears
                // OpenFromRecords and publishes a new filter before the value is returned.
                if (OpenFromRecords)
                    SetCurrencyFilter();

                // Falls back from the current currency to the external one, then to the first
                // entry of AllCurrencies. Because the private setter runs on every read, each read
                // rewrites the "Currency" parameter.
                accountingTurnoversCurrency = (accountingTurnoversCurrency != null) ? accountingTurnoversCurrency : (ExtAccountingTurnoversCurrency != null) ? ExtAccountingTurnoversCurrency : AllCurrencies[0];
                return accountingTurnoversCurrency;
            }
            set
            {
                // A changed currency clears the one-shot flag and republishes the filter. An
                // unchanged value only raises the notification.
                if (accountingTurnoversCurrency != value || (value != null && accountingTurnoversCurrency != null && !accountingTurnoversCurrency.Equals(value)))
                {
                    OpenFromRecords = false;
                    accountingTurnoversCurrency = value;
                    LoadData(this.accountingTurnoversCurrency);
                }

                OnPropertyChanged("AccountingTurnoversCurrency");
            }
        }

        private void LoadData(Currency accountingTurnoversCurrency)
        {
            // Clears the one-shot flag before publishing, so the currency getter does not re-apply
            // EXTCurrency after the reload.
            OpenFromRecords = false;
            // Builds the filter from the manager's parameters for this plugin, which now include
            // the "Currency" parameter the setter just wrote.
            var newFilter = accountingTurnoversCardIndexFilterManager.CreateFilterStringFor(this);
            eventAggregator.GetEvent<PubSubEvent<UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>>>().Publish(new UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>(this, newFilter));
        }

        private void SetCurrencyFilter()
        {
            // Does nothing when the manager holds no parameters for this plugin or the document
            // has no EXTCurrency element.
            if (accountingTurnoversCardIndexFilterManager.ContainsParametersFor(this))
            {
                var ExtCurrency = accountingTurnoversCardIndexFilterManager.GetParametersFor(this).GetXDocument();
                if (ExtCurrency != null)
                {
                    var ExtAccTrunoversCurrency = ExtCurrency.Root.Element("EXTCurrency") == null ? null : ExtCurrency.Root.Element("EXTCurrency").Value.ToString();
                    if (ExtAccTrunoversCurrency != null)
                    {
                        // The literal quoted value "\"obce\"" selects the first entry of
                        // AllCurrencies.
                        if (ExtAccTrunoversCurrency.Equals("\"obce\""))
                        {
                            ExtAccountingTurnoversCurrency = AllCurrencies[0];
                        }
                        else
                        {
                            // Finds the currency by Shortcut. An unknown shortcut gives index -1,
                            // and the list indexer then throws ArgumentOutOfRangeException. Each
                            // access to AllCurrencies reads the repository again, so the search
                            // and the indexing run on separately read lists.
                            ExtAccountingTurnoversCurrency = AllCurrencies[AllCurrencies.FindIndex(x => x.Shortcut == ExtAccTrunoversCurrency)];

                        }
                        // Going through the public setter reloads data and clears OpenFromRecords.
                        AccountingTurnoversCurrency = ExtAccountingTurnoversCurrency;
                    }
                }
            }
        }

        public List<Currency> AllCurrencies
        {
            get
            {
                // Queries the repository on every access and drops the entry at index 1 from the
                // returned list, so the repository must return at least two currencies.
                var allc = currencyRepository.ReadAllWithAllAndPln();
                allc.RemoveAt(1);
                return allc;
            }
        }
        #endregion Currency
        #endregion Filters
    }
}
