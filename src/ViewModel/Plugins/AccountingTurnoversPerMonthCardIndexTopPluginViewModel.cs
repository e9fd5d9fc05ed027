/*
 * Shows a summary of the current accounting-turnovers-per-month filter (account, period, IncludeBO
 * flag) and lets the user pick a currency for it. The filter parameters are kept in the filter
 * manager as an XML string keyed by this plugin, and the text properties re-read and parse that
 * string on every get. When a filter-applied event arrives, the handler keeps the parameter
 * document, reads and clears its OpenFromTurnovers flag, and raises change notifications. If the
 * flag was set, the currency getter takes the currency from the EXTCurrency element. Setting a
 * currency writes it into the manager as the "Currency" parameter and publishes a new filter
 * event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml.Linq;
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class AccountingTurnoversPerMonthCardIndexTopPluginViewModel : ViewModelBase, ICardIndexPlugin<BusinessLayer.Entities.AccountingTurnoversPerMonthCardIndexDTO>, IUniqueElement
    {
        private IAccountingTurnoversPerMonthCardIndexFilterManager filterModelManager;
        private readonly IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService;
        private IAccountingTurnoversPerMonthViewUIService accountingTurnoversPerMonthViewUIService;
        IAccountingTurnoversPerMonthCardIndexRepository accountingTurnoversPerMonthCardIndexRepository;
        IAccountingTurnoversPerMonthCardIndexFilterManager accountingTurnoversPerMonthCardIndexFilterManager;
        private ICurrencyRepository currencyRepository;
        IEventAggregator eventAggregator;
        /// <summary>
        /// True when the last stored filter document asked for the currency to come from its
        /// EXTCurrency element. The AccountingTurnoversCurrency getter reads it, and a currency
        /// change or LoadData clears it.
        /// </summary>
        private bool OpenFromTurnovers = false;
        private XDocument parametersDocument;
        /// <summary>
        /// Holds the id of the first accepted filter event. Once it is set, the subscription lets
        /// through only events with the same UniqueId. It is also exposed as UniqueId.
        /// </summary>
        private string uidSensivity = string.Empty;
        private string activeFilter;
        private ICardIndexGrid selectionViewModel;
        private BusinessLayer.Entities.Currency aTCurrency;

        /// <summary>
        /// Holds the currency taken from an incoming filter's EXTCurrency element. While it is set,
        /// OnFilterApplied keeps the stored document unless an incoming EXTCurrency names a
        /// different shortcut.
        /// </summary>
        public BusinessLayer.Entities.Currency ExtAccountingTurnoversCurrency;


        public AccountingTurnoversPerMonthCardIndexTopPluginViewModel(
            IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService,
            IDeclarationsCardIndexFilterTextService filterTextService,
            IAccountingTurnoversPerMonthCardIndexFilterManager filterModelManager,
            IAccountingTurnoversPerMonthViewUIService accountingTurnoversPerMonthViewUIService,
            IAccountingTurnoversPerMonthCardIndexRepository accountingTurnoversPerMonthCardIndexRepository,
            IAccountingTurnoversPerMonthCardIndexFilterManager accountingTurnoversPerMonthCardIndexFilterManager,
            ICurrencyRepository currencyRepository,
            IEventAggregator eventAggregator
            )
        {
            this.accountingTurnoversPerMonthViewUIService = accountingTurnoversPerMonthViewUIService;
            this.declarationsChoosePeriodUIService = declarationsChoosePeriodUIService;
            this.filterModelManager = filterModelManager;
            this.accountingTurnoversPerMonthCardIndexRepository = accountingTurnoversPerMonthCardIndexRepository;
            this.accountingTurnoversPerMonthCardIndexFilterManager = accountingTurnoversPerMonthCardIndexFilterManager;
            this.currencyRepository = currencyRepository;
            this.eventAggregator = eventAggregator;
            InitializeCommands();
        }

        public ICommand OpenParametersDialogCommand { get; set; }

        private void InitializeCommands()
        {
            OpenParametersDialogCommand = new DelegateCommand(OpenParametersDialog);
        }

        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            // Until uidSensivity is set, every event of this type passes the filter. After the
            // first accepted event, only events with that id reach OnFilterApplied.
            base.SignalManager.Subscribe<UniqueFilterAppliedEvent<BusinessLayer.Entities.AccountingTurnoversPerMonthCardIndexDTO>>(OnFilterApplied,
            arg => string.IsNullOrEmpty(uidSensivity) || arg.UniqueId == uidSensivity, EventPubSubScope.OnlyThisInstance);
        }

        /// <summary>
        /// Events for which the manager holds no parameters still recompute OpenFromTurnovers from
        /// the stored document and refresh all four bound texts.
        /// </summary>
        private void OnFilterApplied(UniqueFilterAppliedEvent<BusinessLayer.Entities.AccountingTurnoversPerMonthCardIndexDTO> obj)
        {
            if (accountingTurnoversPerMonthCardIndexFilterManager.ContainsParametersFor(obj))
            {
                if (string.IsNullOrEmpty(this.uidSensivity))
                {
                    this.uidSensivity = obj.UniqueId;
                }

                if (parametersDocument == null)
                {
                    parametersDocument = accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(obj).GetXDocument();
                }

                else
                {
                    // With an external currency set, the document is replaced only when the
                    // incoming EXTCurrency exists and differs. For example, a stored EUR with an
                    // incoming USD replaces it, while an incoming EUR keeps the old document,
                    // whose flag was already cleared. Without an external currency, every event
                    // replaces the document.
                    if ((ExtAccountingTurnoversCurrency != null)
                        && accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(obj).GetXDocument().Root.Element("EXTCurrency") != null
                        && !ExtAccountingTurnoversCurrency.Shortcut.Equals(accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(obj).GetXDocument().Root.Element("EXTCurrency").Value))
                    {
                        parametersDocument = accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(obj).GetXDocument();
                    }

                    if (ExtAccountingTurnoversCurrency == null)
                    {
                        parametersDocument = accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(obj).GetXDocument();
                    }
                }
            }

            OpenFromTurnovers = SetOpenFromTurnovers(parametersDocument);

            OnPropertyChanged(nameof(ActualAccountText));
            OnPropertyChanged(nameof(ActualPeriodValue));
            OnPropertyChanged(nameof(AccountingTurnoversCurrency));
            OnPropertyChanged(nameof(ActualIncludeBOInTurnoversValue));
        }

        /// <summary>
        /// Returns the parsed OpenFromTurnovers element and overwrites it with "false" in the given
        /// document, so the flag yields true once per document. A null document or a missing
        /// element gives false. Convert.ToBoolean throws FormatException for text other than true
        /// or false in any letter case.
        /// </summary>
        private bool SetOpenFromTurnovers(XDocument xDocument)
        {
            if (xDocument != null)
            {
                string openFromTurnoversText = xDocument.Root.Element("OpenFromTurnovers") == null ? null : xDocument.Root.Element("OpenFromTurnovers").Value.ToString();
                if (openFromTurnoversText != null)
                {
                    xDocument.Root.Element("OpenFromTurnovers").Value = "false";
                    return Convert.ToBoolean(openFromTurnoversText);
                }
            }
            return false;
        }

        public bool SetDefaultValue()
        {
            return false;
        }

        public void CardIndexFilterChanged()
        {
        }

        private void OpenParametersDialog()
        {
            accountingTurnoversPerMonthViewUIService.ShowAccountingTurnoversParameters(this);
        }



        #region  ViewModelProperties

        /// <summary>
        /// Empty parameters give an empty string. An Account value longer than 40 characters is cut
        /// to its first 40 plus "[...]", so a 45-character mask shows 40 characters and the marker.
        /// An empty Account shows "-----". A missing Account element throws, because .Value is read
        /// on null.
        /// </summary>
        public string ActualAccountText
        {
            get
            {
                var filterParameters = accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(this);
                if (string.IsNullOrEmpty(filterParameters))
                {
                    return string.Empty;
                }

                string part = filterParameters.GetXDocument().Root.Element("Account").Value.ToString();
                part = part.Length > 40 ? part.Substring(0, 40) + "[...]" : part;
                return !string.IsNullOrEmpty(part) ? part : "-----";
            }
        }

        /// <summary>
        /// Requires the Buffer, PeriodFrom, PeriodTo and YearEndTransfer elements; bool.Parse and
        /// DateTime.Parse throw on values they cannot read. Dates use the current culture's "Y"
        /// year-month pattern. When a flag is off, its slot is left empty, so trailing spaces
        /// remain.
        /// </summary>
        public string ActualPeriodValue
        {
            get
            {
                string filterParameters = accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(this);
                if (string.IsNullOrEmpty(filterParameters))
                {
                    return string.Empty;
                }

                var dokFilter = filterParameters.GetXDocument();
                bool checkBuffer = bool.Parse(dokFilter.Root.Element("Buffer").Value.ToString());
                DateTime dateFrom = DateTime.Parse(dokFilter.Root.Element("PeriodFrom").Value.ToString());
                DateTime dateTo = DateTime.Parse(dokFilter.Root.Element("PeriodTo").Value.ToString());
                bool yearEndTransfer = bool.Parse(dokFilter.Root.Element("YearEndTransfer").Value.ToString());

                return string.Format("od {0} do {1} {2} {3}",
                    dateFrom.ToString("Y"), dateTo.ToString("Y"), checkBuffer ? "z buforem" : "", yearEndTransfer ? "z kwotami wyksięgowanymi na konto \"Wynik Finansowy\"" : "");
            }
        }

        /// <summary>
        /// Maps the IncludeBO element to "tak" or "nie". Empty parameters give an empty string, and
        /// a non-boolean value makes bool.Parse throw.
        /// </summary>
        public string ActualIncludeBOInTurnoversValue
        {
            get
            {
                var filterParameters = accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(this);
                if (string.IsNullOrEmpty(filterParameters))
                {
                    return string.Empty;
                }

                bool checkIncludeBO = bool.Parse(filterParameters.GetXDocument().Root.Element("IncludeBO").Value.ToString());
                return string.Format("{0}", checkIncludeBO ? "tak" : "nie");
            }
        }
        #endregion


        #region ICardIndexPlugin

        public Guid Guid { get; } = Guid.NewGuid();
        public decimal SortIndex => decimal.Zero;
        public string ActiveFilter { get => activeFilter; set => activeFilter = value; }
        public PluginPlacement Placement => PluginPlacement.Left;

        public ICardIndexGrid SelectionViewModel { get => selectionViewModel; set => selectionViewModel = value; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public string DragDropTag { get; set; }

        public void SideBarSelected(ICardIndexPlugin other)
        {
            OnPropertyChanged(nameof(ActualPeriodValue));
        }

        #endregion

        /// <summary>
        /// Every assignment is pushed into the filter manager as the "Currency" external parameter,
        /// as the shortcut or an empty string for null. The next CreateFilterStringFor call
        /// therefore carries the currency.
        /// </summary>
        private BusinessLayer.Entities.Currency accountingTurnoversCurrency
        {
            get => aTCurrency;

            set
            {
                aTCurrency = value;
                accountingTurnoversPerMonthCardIndexFilterManager?.AddExternalParameterTo(this, "Currency", accountingTurnoversCurrency == null ? string.Empty : accountingTurnoversCurrency.Shortcut);
            }
        }

        public BusinessLayer.Entities.Currency AccountingTurnoversCurrency
        {
            // Each read assigns through the private setter, so the "Currency" parameter is
            // rewritten even when nothing changed. The fallback order is the current value, then
            // ExtAccountingTurnoversCurrency, then AllCurrencies[0].
            get
            {
                // SetCurrencyFilter ends by setting AccountingTurnoversCurrency. When that changes
                // the currency, the setter clears OpenFromTurnovers, and this branch stops running
                // on later reads.
                if (OpenFromTurnovers) { SetCurrencyFilter(); }

                accountingTurnoversCurrency = accountingTurnoversCurrency != null ? accountingTurnoversCurrency :
                    ExtAccountingTurnoversCurrency != null ? ExtAccountingTurnoversCurrency : AllCurrencies[0];
                return accountingTurnoversCurrency;
            }

            set
            {
                // A different reference counts as a change. A change clears the flag, stores the
                // value (which updates the manager) and publishes a new filter. The notification
                // below is raised even when nothing changed.
                if (accountingTurnoversCurrency != value || (value != null && accountingTurnoversCurrency != null && !accountingTurnoversCurrency.Equals(value)))
                {
                    OpenFromTurnovers = false;

                    accountingTurnoversCurrency = value;
                    LoadData(accountingTurnoversCurrency);
                }
                OnPropertyChanged("AccountingTurnoversCurrency");
            }
        }

        /// <summary>
        /// The parameter is not read. The published filter string carries the currency because the
        /// private setter wrote it into the manager before this call.
        /// </summary>
        private void LoadData(BusinessLayer.Entities.Currency accountingTurnoversCurrency)
        {
            OpenFromTurnovers = false;

            // Publishes the window's filter (with the chosen currency) under this panel's id.
            this.eventAggregator.GetEvent<PubSubEvent<UniqueFilterAppliedEvent<BusinessLayer.Entities.AccountingTurnoversPerMonthCardIndexDTO>>>()
                .Publish(new UniqueFilterAppliedEvent<BusinessLayer.Entities.AccountingTurnoversPerMonthCardIndexDTO>(this, accountingTurnoversPerMonthCardIndexFilterManager.CreateFilterStringFor(this)));
        }
        
        /// <summary>
        /// Reads EXTCurrency from this plugin's parameters. The literal "\"obce\"", quotes
        /// included, selects the first currency. Any other text must match a Shortcut in
        /// AllCurrencies: FindIndex returns -1 when nothing matches, and the indexer then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void SetCurrencyFilter()
        {
            if (accountingTurnoversPerMonthCardIndexFilterManager.ContainsParametersFor(this))
            {
                XDocument xDocument = accountingTurnoversPerMonthCardIndexFilterManager.GetParametersFor(this).GetXDocument();
                if (xDocument != null)
                {
                    string textCurrency = xDocument.Root.Element("EXTCurrency") == null ? null : xDocument.Root.Element("EXTCurrency").Value.ToString();
                    if (textCurrency != null)
                    {
                        if (textCurrency.Equals("\"obce\"")) { ExtAccountingTurnoversCurrency = AllCurrencies[0]; }
                        else
                        {
                            ExtAccountingTurnoversCurrency = AllCurrencies[AllCurrencies.FindIndex(x => x.Shortcut == textCurrency)];
                        }

                        AccountingTurnoversCurrency = ExtAccountingTurnoversCurrency;
                    }
                }
            }
        }
        
        /// <summary>
        /// Asks the repository again on every access and removes index 1 from the returned list,
        /// which needs at least two entries. Index 0 is the default currency.
        /// </summary>
        public List<BusinessLayer.Entities.Currency> AllCurrencies
        {
            get
            {
                var list = currencyRepository.ReadAllWithAllAndPln();
                list.RemoveAt(1);
                return list;
            }
        }

        #region IUniqueElement
        /// <summary>
        /// Setting this changes which events the subscription accepts. An empty value lets any
        /// event through, and the next accepted event's id is adopted.
        /// </summary>
        public string UniqueId { get => uidSensivity; set => uidSensivity = value; }
        EventPubSubManager ICardIndexPlugin.SignalManager { get => SignalManager; set => SignalManager = value; }
        #endregion
    }
}
