/*
 * Shows the current turnover parameters (account, period, IncludeBO and off-balance flags) above a
 * card index grid and keeps them in step with filters applied to it. The filter manager holds the
 * parameters as XML text for this plugin. Each Actual* getter reads and parses that text again on
 * every get. OnFilterApplied is reached through the signal manager; it raises change notifications
 * so bindings re-read those getters, then publishes side-bar events on the global scope. Instances
 * are told apart by uidSensivity: while it is empty the plugin reacts to events from any source,
 * and the first matching parameters window to load fixes it.
 */
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using System;
using System.Windows.Input;
using System.Xml.Linq;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginViewModel : ViewModelBase, ICardIndexPlugin<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>, IUniqueElement
    {
        private IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager accountingTurnoversLastAnalyticalLevelCardIndexFilterManager;
        private readonly IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService;
        private IAccountingTurnoversLastAnalyticalLevelViewUIService accountingTurnoversLastAnalyticalLevelViewUIService;
        private IAccountingTurnoversLastAnalyticalLevelCardIndexRepository accountingTurnoversPerMonthCardIndexRepository;
        private ICurrencyRepository currencyRepository;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Cached copy of the first stored parameters seen in OnFilterApplied. The Actual* getters
        /// do not read it; each parses its own copy.
        /// </summary>
        private XDocument parametersDocument;

        private string activeFilter;
        private ICardIndexGrid selectionViewModel;

        public AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginViewModel(
            IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService,
            IDeclarationsCardIndexFilterTextService filterTextService,
            IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager accountingTurnoversLastAnalyticalLevelCardIndexFilterManager,
            IAccountingTurnoversLastAnalyticalLevelViewUIService accountingTurnoversLastAnalyticalLevelViewUIService,
            IAccountingTurnoversLastAnalyticalLevelCardIndexRepository accountingTurnoversPerMonthCardIndexRepository,
            ICurrencyRepository currencyRepository,
            IEventAggregator eventAggregator
        )
        {
            this.accountingTurnoversLastAnalyticalLevelViewUIService = accountingTurnoversLastAnalyticalLevelViewUIService;
            this.declarationsChoosePeriodUIService = declarationsChoosePeriodUIService;
            this.accountingTurnoversLastAnalyticalLevelCardIndexFilterManager = accountingTurnoversLastAnalyticalLevelCardIndexFilterManager;
            this.accountingTurnoversPerMonthCardIndexRepository = accountingTurnoversPerMonthCardIndexRepository;
            this.currencyRepository = currencyRepository;
            this.eventAggregator = eventAggregator;
            InitializeCommands();
        }

        public ICommand OpenParametersDialogCommand { get; set; }
        /// <summary>
        /// Exposes uidSensivity, the key that both signal filters in SubscribeSignals compare
        /// against. Setting it back to empty makes the plugin accept events from every source
        /// again.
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
        private void InitializeCommands()
        {
            OpenParametersDialogCommand = new DelegateCommand(OpenParametersDialog);
        }
        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            // A filter-applied event passes when no id is set yet or when its UniqueId matches. An
            // unbound plugin therefore reacts to filters for every grid of this DTO type.
            SignalManager.Subscribe<UniqueFilterAppliedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>>(OnFilterApplied, (x) => string.IsNullOrEmpty(uidSensivity) || x.UniqueId == uidSensivity);
            // Only the window named AccountingTurnoversLastAnalyticalLevelParameters counts. When
            // no id is set yet, OnParametersWindowLoaded adopts that window's UniqueId.
            SignalManager.Subscribe<UniqueWindowLoadedEvent>(OnParametersWindowLoaded, (x) => (string.IsNullOrEmpty(uidSensivity) || x.UniqueId == uidSensivity) && x.Name == "AccountingTurnoversLastAnalyticalLevelParameters");
        }

        /// <summary>
        /// Empty until bound. Once the first matching window load or the UniqueId setter fills it,
        /// events carrying other ids are ignored by both subscriptions.
        /// </summary>
        private string uidSensivity = string.Empty;
        private void OnFilterApplied(UniqueFilterAppliedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO> obj)
        {

            // parametersDocument is filled only once, from the first applied filter that has
            // stored parameters. Later filters leave it unchanged.
            if (accountingTurnoversLastAnalyticalLevelCardIndexFilterManager.ContainsParametersFor(obj) && (parametersDocument == null))
            {
                parametersDocument = accountingTurnoversLastAnalyticalLevelCardIndexFilterManager.GetParametersFor(obj).GetXDocument();
            }
            // The four Actual* properties compute their text on each get. Raising these names is
            // what makes bound labels show the new parameters.
            OnPropertyChanged("ActualAccountText");
            OnPropertyChanged("ActualPeriodValue");
            OnPropertyChanged("ActualIncludeBOInTurnoversValue");
            OnPropertyChanged("ActualIncludeOffBalanceAccounts");
            // ActiveFilter raises no notification of its own. It is set here so that the
            // SideBarFilterChangedEvent below carries the new filter string.
            ActiveFilter = obj.FilterString;

            // Published on the global scope with this plugin as sender, so listeners outside this
            // view's local scope receive it too.
            SignalManager.Publish(new SideBarSelectedEvent(this), EventPubSubScope.Global);

            // The filter-changed event goes out only when the selected grid is a BaseGridControl
            // that already has a QueryableSource. Any other grid type, or no grid at all, skips
            // it.
            if (SelectionViewModel is BaseGridControl { QueryableSource: not null } selection)
            {
                SignalManager.Publish(new SideBarFilterChangedEvent(this, ActiveFilter), EventPubSubScope.Global);
            }
        }

        private void OnParametersWindowLoaded(UniqueWindowLoadedEvent obj)
        {
            // First one wins: this handler never overwrites an id that is already set.
            if (string.IsNullOrEmpty(uidSensivity))
            {
                uidSensivity = obj.UniqueId;
            }
        }

        /// <summary>
        /// Treats OpenFromTurnovers as a one-shot flag: returns its parsed value and rewrites the
        /// element to "false", so a second call on the same document returns false. A null document
        /// or a missing element returns false. Text other than true or false, in any letter case,
        /// makes Convert.ToBoolean throw a FormatException.
        /// </summary>
        private bool SetOpenFromTurnovers(XDocument xDocument)
        {
            if (xDocument != null)
            {
                var value = xDocument.Root.Element("OpenFromTurnovers") == null ? null : xDocument.Root.Element("OpenFromTurnovers").Value.ToString();

                if (value != null)
                {
                    xDocument.Root.Element("OpenFromTurnovers").Value = "false";
                    return Convert.ToBoolean(value);
                }
            }
            return false;
        }
        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public bool SetDefaultValue()
        {
            return false;
        }

        public void CardIndexFilterChanged() { }

        private void OpenParametersDialog()
        {
            accountingTurnoversLastAnalyticalLevelViewUIService.ShowAccountingTurnoversLastAnalyticalLevelParameters(this);
        }

        public string ActualAccountText
        {
            get
            {
                // Parameters are fetched from the filter manager for this plugin on every read.
                // Null or empty means no parameters exist yet, and the label stays blank.
                var data = accountingTurnoversLastAnalyticalLevelCardIndexFilterManager.GetParametersFor(this);
                if (string.IsNullOrEmpty(data))
                {
                    return string.Empty;
                }
                var parametersDocument = data.GetXDocument();
                // Expects an Account element under the root; the getter fails if it is absent.
                var text = parametersDocument.Root.Element("Account").Value.ToString();
                // Longer text is cut. For example, a 50-character value becomes its first 40
                // characters followed by [...], 45 characters in all.
                text = text.Length > 40 ? text.Substring(0, 40) + "[...]" : text;
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
                // An empty Account element yields this dashed placeholder, whereas missing
                // parameters yield an empty string.
                return "-----";
            }
        }

        public string ActualPeriodValue
        {
            get
            {
                var data = accountingTurnoversLastAnalyticalLevelCardIndexFilterManager.GetParametersFor(this);
                
                if (string.IsNullOrEmpty(data))
                {
                    return string.Empty;
                }
                var parametersDocument = data.GetXDocument();
                // Buffer, PeriodFrom, PeriodTo and YearEndTransfer must all be present and
                // parseable; bool.Parse and DateTime.Parse throw otherwise.
                var isBuffer = bool.Parse(parametersDocument.Root.Element("Buffer").Value.ToString());
                var periodFrom = DateTime.Parse(parametersDocument.Root.Element("PeriodFrom").Value.ToString());
                var periodTo = DateTime.Parse(parametersDocument.Root.Element("PeriodTo").Value.ToString());
                var yearEndTransfer = bool.Parse(parametersDocument.Root.Element("YearEndTransfer").Value.ToString()); 
                // The "Y" format is the culture's year-month pattern, so only the month and year
                // of each date are shown. When a flag is false its slot is an empty string, which
                // leaves extra spaces in the result.
                return string.Format("od {0} do {1} {2} {3}", periodFrom.ToString("Y"), periodTo.ToString("Y"), isBuffer ? "z buforem" : "", yearEndTransfer? "z kwotami wyksięgowanymi na konto \"Wynik Finansowy\""  : "");
            }
        }

        public string ActualIncludeBOInTurnoversValue
        {
            get
            {
                var data = accountingTurnoversLastAnalyticalLevelCardIndexFilterManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(data))
                {
                    return string.Empty;
                }
                var parametersDocument = data.GetXDocument();
                // IncludeBO must hold text that bool.Parse accepts; the result is shown as the tak
                // or nie label.
                var includeBO = bool.Parse(parametersDocument.Root.Element("IncludeBO").Value.ToString());
                return string.Format("{0}", (includeBO ? "tak" : "nie"));
            }
        }
        public string ActualIncludeOffBalanceAccounts
        {
            get
            {
                var data = accountingTurnoversLastAnalyticalLevelCardIndexFilterManager.GetParametersFor(this);

                if (string.IsNullOrEmpty(data))
                {
                    return string.Empty;
                }
                var parametersDocument = data.GetXDocument();
                // Same rule as IncludeBO: OffBalanceAccounts must parse as a bool, and the result
                // is shown as tak or nie.
                var offBalanceAccounts = bool.Parse(parametersDocument.Root.Element("OffBalanceAccounts").Value.ToString());
                return string.Format("{0}", (offBalanceAccounts ? "tak" : "nie"));
            }
        }

        /// <summary>
        /// A new identity for each instance, fixed for the instance's lifetime.
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();

        public decimal SortIndex
        {
            get
            {
                throw new NotImplementedException();
            }
        }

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
            get
            {
                return PluginPlacement.Top;
            }
        }

        /// <summary>
        /// The grid this plugin sits above. It is assigned from outside; OnFilterApplied only
        /// inspects it.
        /// </summary>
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


        /// <summary>
        /// Only the period text is re-announced. The other three labels keep whatever the bindings
        /// last read.
        /// </summary>
        public void SideBarSelected(ICardIndexPlugin other)
        {
            OnPropertyChanged("ActualPeriodValue");
        }

        /// <summary>
        /// Explicit implementation that forwards to the base class's SignalManager. The
        /// subscriptions in SubscribeSignals and the publishes in OnFilterApplied therefore use
        /// whichever manager the card index assigns.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager
        {
            get
            {
                return base.SignalManager;
            }
            set
            {
                base.SignalManager = value;
            }
        }
    }
}
