using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using AutoMapper;
using System.Collections;
using System.Threading;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.Common.Interfaces.CardIndex;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using System.Collections.ObjectModel;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.Common.Tools;
using System.Linq;
using Microsoft.Extensions.Logging;
using CardLang = Sage.PL.Common.Metadata.Resources.Views;
using System.Windows;
using Sage.PL.CommonDocuments.Client;
using Sage.PL.CommonDocuments.Shared.Models;
using Sage.PL.DocumentsSystem.Definitions;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces;
using System.Diagnostics;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.Company.Interfaces;
using Sage.PL.Common.Definitions.LanguageExtensions;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.App.Interfaces.Services;
using System.Globalization;
using System.Windows.Input;
using System.ComponentModel;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Interfaces.Telemetry;
using Sage.PL.FK.Api.BusinessLayer.Entities;
#if DEBUG
using Stopwatch = Sage.PL.Common.Tools.Stopwatch;
using System.Diagnostics;
#endif

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountsMarkersTreeViewModel : CardIndexViewModel
    {
        private readonly IAccountsMarkersTreeCardIndexRepository _treeCardIndexRepository;
        private List<AccountsMarkersTreeRow> _treeListData;
        private readonly object _loadingLock = new();
        private readonly IMapper _mapper;
        private readonly IFKDictionaryElementsService _fKDictionaryElementsService;
        private readonly IDateProvider _dateProvider;
        private readonly IMetadataDTOGenericService _metadataDTOService;
        private readonly ILogger _logger;
        private TreeViewLayoutManagerViewModel _layoutManager;
        private readonly ITelemetryLimitedService _telemetryService;
        private readonly IAccountJpkMarkersRepository _jpkMarkersRepository;
        private readonly IEventsDispatcher _eventsDispatcher;

        private Guid _eventSubscriptionId;
        private CancellationTokenSource tokenSource;
        private const string menuLevelCharacter = "~/!";
        private const string expandAnalyticsOperationName = "Rozwiń analityki";
        private const string collapseAnalyticsOperationName = "Zwiń analityki";

        public ICollectionView Collection { get; set; }
        public bool IsOverrideKRMarkersEnabled { get; set; }

        private bool _isDataLoading = false;
        private AccountsMarkersParameters _pendingParameters;

        public List<CardIndexMenuOperation> ContextMenuItemsSource
        {
            get
            {
                List<CardIndexMenuOperation> menuItems = new List<CardIndexMenuOperation>();

                var commandsInMenu = ChangeICommandPluginToCardIndexMenuOperation(Commands);

                menuItems.AddRange(commandsInMenu);
                return menuItems;
            }
        }

        public List<AccountsMarkersTreeRow> TreeListData
        {
            get => _treeListData;
            set
            {
                if (!ReferenceEquals(_treeListData, value))
                {
                    _treeListData = value;
                    TreeListDataChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public AccountsMarkersParameters AccountsMarkersParameters { get; set; }

        public event EventHandler TreeListDataChanged;
        public event EventHandler DataLoadingStarted;
        public event EventHandler DataLoadingCompleted;
        public event EventHandler<MessageEventArgs> ErrorOccured;

        public AccountsMarkersTreeViewModel(IAccountsMarkersTreeCardIndexRepository treeCardIndexRepository, Sage.PL.FK.Api.Interfaces.Factories.IFactory<IMapper> mapperFactory,
            IFKDictionaryElementsService fKDictionaryElementsService, IDateProvider dateProvider, IMetadataDTOGenericService metadataDTOService,
            ILogger<AccountsMarkersTreeViewModel> logger, ITelemetryLimitedService telemetryService, IAccountJpkMarkersRepository jpkMarkersRepository,
            IEventsDispatcher eventsDispatcher)
        {
            _treeCardIndexRepository = treeCardIndexRepository;
            _treeListData = new List<AccountsMarkersTreeRow>();
            _mapper = mapperFactory.Get();
            _fKDictionaryElementsService = fKDictionaryElementsService;
            _dateProvider = dateProvider;
            _metadataDTOService = metadataDTOService;
            _logger = logger;
            _telemetryService = telemetryService;
            _jpkMarkersRepository = jpkMarkersRepository;
            _eventsDispatcher = eventsDispatcher;
        }

        /// <summary>
        /// Polecenie kartoteki o skrócie klawiszowym zdarzenia; null, gdy żadne go nie ma
        /// </summary>
        public ICommand FindCommand(KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            var command = Commands?.FirstOrDefault(c => (c.GetType().GetProperty("InputBindings")?.GetValue(c) as IEnumerable<InputBinding>)?
                .OfType<KeyBinding>().Any(b => b.Gesture is KeyGesture gesture && gesture.Key == key && gesture.Modifiers == e.KeyboardDevice.Modifiers) == true);
            return command?.GetType().GetProperty("WrappedCommand")?.GetValue(command) as ICommand;
        }

        public void SetLayoutManager(TreeViewLayoutManagerViewModel layoutManager)
        {
            _layoutManager = layoutManager;
        }

        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            SignalManager.Subscribe<ParametersChangedEvent<AccountsMarkersParameters>>(OnFilterApplied);
            SignalManager.Subscribe<JpkKrPdSettingsChangedEvent>(OnJpkKrPdSettingsChanged);
        }

        public async Task PopulateTreeViewWithParametersAsync(AccountsMarkersParameters accountsMarkersParameters)
        {
            lock (_loadingLock)
            {
                // Parameters given while a load runs are loaded when it ends, the newest only.
                if (_isDataLoading)
                {
                    _pendingParameters = accountsMarkersParameters;
                    return;
                }
                _isDataLoading = true;
            }
            try
            {
                try
                {
                    DataLoadingStarted?.Invoke(this, EventArgs.Empty);
                    ObservableCollection<AccountsMarkersTreeRow> obs = await LoadDataFromDatabaseAsync(accountsMarkersParameters, GetNewCancellationToken());
                    TreeListData = obs.ToList();
                }
                finally
                {
                    DataLoadingCompleted?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Błąd ładowania wierszy danych.");
                ErrorOccured?.Invoke(this, new MessageEventArgs(string.Join(Environment.NewLine, "Błąd ładowania wierszy danych.", ex.GetMessage())));
            }
            finally
            {
                AccountsMarkersParameters next;
                lock (_loadingLock)
                {
                    _isDataLoading = false;
                    next = _pendingParameters;
                    _pendingParameters = null;
                }

                if (next != null)
                    await PopulateTreeViewWithParametersAsync(next);
            }
        }

        private async Task<ObservableCollection<AccountsMarkersTreeRow>> LoadDataFromDatabaseAsync(AccountsMarkersParameters accountsMarkersParameters, CancellationTokenSource tokenSource)
        {
            await Task.Yield();
            var result = LoadDataFromDatabase(accountsMarkersParameters);

            if (tokenSource.IsCancellationRequested)
            {
                result.Clear();
                return null;
            }
            return result;
        }

        private ObservableCollection<AccountsMarkersTreeRow> LoadDataFromDatabase(AccountsMarkersParameters accountsMarkersParameters)
        {
            var result = new ObservableCollection<AccountsMarkersTreeRow>
                        ((accountsMarkersParameters.ShowOnlyAssignedPositions.Value? _treeCardIndexRepository.ReadMainAndChildRowsWithAssignedPositionAsList(accountsMarkersParameters, IsOverrideKRMarkersEnabled)
                        :_treeCardIndexRepository.ReadMainRows(accountsMarkersParameters)).Select(d => _mapper.Map<AccountsMarkersTreeRow>(d)));
            foreach (AccountsMarkersTreeRow accountsMarkersTreeRow in result)
            {
                SetMarkersDescriptions(accountsMarkersTreeRow);
            }
            return result;

        }
        public IEnumerable<AccountsMarkersTreeRow> LoadChildTreeRows(AccountsMarkersTreeRow parentRow, AccountsMarkersParameters accountsMarkersParameters)
        {
            return _treeCardIndexRepository.ReadChildRows(accountsMarkersParameters, _mapper.Map<AccountsMarkersCardIndexDTO>(parentRow), IsOverrideKRMarkersEnabled).Select(d =>
            {
                return _mapper.Map<AccountsMarkersTreeRow>(d);
            });
        }

        private void TelemetryTrackPageView()
        {
            try
            {
                var itemProperties = new Dictionary<string, string>
                {
                    ["OpenWindow"] = "Nadawanie znaczników JPK_KR_PD drzewo"
                };
                _telemetryService.TrackLimitedQuantityPageView("Otwaracie okna", 10, itemProperties);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Trace >> " + exc.Message + " " + exc.InnerException?.Message + " " + exc.StackTrace);
            }
        }

        private void OnFilterApplied(ParametersChangedEvent<AccountsMarkersParameters> e)
        {
            if (e?.Parameters is AccountsMarkersParameters parameters)
            {
                AccountsMarkersParameters = parameters;
                Task.Run(() => PopulateTreeViewWithParametersAsync(parameters));

            }
        }

        private CancellationTokenSource GetNewCancellationToken()
        {
            if (tokenSource != null)
                tokenSource.Cancel();
            tokenSource = new CancellationTokenSource();
            return tokenSource;
        }

        private List<CardIndexMenuOperation> ChangeICommandPluginToCardIndexMenuOperation(IEnumerable<Sage.PL.App.Interfaces.Commands.ICommandPlugin> commands)
        {
            var cardIndexMenuOperations = new List<CardIndexMenuOperation>(); ;

            foreach (var command in commands)
            {
                if ((bool)command.GetType().GetProperty("IsVisibleInContextMenu").GetValue(command, null))
                {
                    var cardIndexMenuOperation = new CardIndexMenuOperation();
                    cardIndexMenuOperation.HeaderInfo = command.HeaderInfo;

                    cardIndexMenuOperation.SecondLevel = 0;
                    cardIndexMenuOperation.CardIndexMenuOperations = null;

                    foreach (InputBinding ib in (IEnumerable<InputBinding>)command.GetType().GetProperty("InputBindings").GetValue(command, null))
                    {
                        if (ib.GetType() == typeof(KeyBinding))
                        {
                            string inputGesture = ((KeyGesture)ib.Gesture).GetDisplayStringForCulture(CultureInfo.CurrentUICulture);
                            if (!string.IsNullOrEmpty(inputGesture))
                            {
                                inputGesture = inputGesture.Replace("Return", "Enter");
                            }

                            cardIndexMenuOperation.InputGestureText = inputGesture;
                            cardIndexMenuOperation.HotKey = (KeyGesture)ib.Gesture;
                        }
                    }

                    cardIndexMenuOperation.Command = (ICommand)command.GetType().GetProperty("WrappedCommand").GetValue(command, null);

                    cardIndexMenuOperations.Add(cardIndexMenuOperation);
                }
            }

            if (cardIndexMenuOperations != null)
            {
                List<CardIndexMenuOperation> expandAnalyticsOperations = cardIndexMenuOperations
                                   .Where(x => x.HeaderInfo.Contains(expandAnalyticsOperationName + menuLevelCharacter))
                                   .OrderBy(y => y.Order)
                                   .ToList();

                List<CardIndexMenuOperation> collapseAnalyticsOperations = cardIndexMenuOperations
                                   .Where(x => x.HeaderInfo.Contains(collapseAnalyticsOperationName + menuLevelCharacter))
                                   .OrderBy(y => y.Order)
                                   .ToList();

                var expandOperation = cardIndexMenuOperations.Where(x => x.HeaderInfo == expandAnalyticsOperationName).FirstOrDefault();
                expandOperation.SecondLevel = 0;
                expandOperation.CardIndexMenuOperations = new List<CardIndexMenuOperation>();
                foreach (CardIndexMenuOperation cim in expandAnalyticsOperations)
                {
                    cim.SecondLevel = 1;
                    cim.CardIndexMenuOperations = null;
                    string[] headerInfoParts = cim.HeaderInfo.Split(new string[] { menuLevelCharacter }, StringSplitOptions.None);
                    cim.HeaderInfo = headerInfoParts[1].ToString();
                    expandOperation.CardIndexMenuOperations.Add(cim);
                    cardIndexMenuOperations.Remove(cim);
                }
            }

            return cardIndexMenuOperations;
        }

        public void SetMarkersDescriptions(AccountsMarkersTreeRow accountsMarkersTreeRow)
        {
            accountsMarkersTreeRow.JpkMarkerKR1Description = GetMarkerDescription(accountsMarkersTreeRow.JpkMarkerKR1);
            accountsMarkersTreeRow.JpkMarkerKR2Description = GetMarkerDescription(accountsMarkersTreeRow.JpkMarkerKR2);
            accountsMarkersTreeRow.JpkMarkerPDDescription = GetMarkerDescription(accountsMarkersTreeRow.JpkMarkerPD);
        }

        public bool ShowAutoFilterRow
        {
            get => showAutoFilterRow;
            set
            {
                showAutoFilterRow = value;
                OnPropertyChanged(nameof(ShowAutoFilterRow));
            }
        }

        private bool showAutoFilterRow;

        public bool UseRowIndent
        {
            get => useRowIndent;
            set
            {
                useRowIndent = value;
                RowIndentValue = value is true ? ConstRowIndentValue : 0;
                OnPropertyChanged(nameof(UseRowIndent));
                _layoutManager.UseRowIndent = useRowIndent;
            }
        }

        private const int ConstRowIndentValue = 25;
        private bool useRowIndent;

        public int RowIndentValue
        {
            get => rowIndentValue;
            set
            {
                rowIndentValue = value;
                OnPropertyChanged(nameof(RowIndentValue));
            }
        }
        private int rowIndentValue;

        public bool ShowOnlyAssignedPositions => AccountsMarkersParameters?.ShowOnlyAssignedPositions?.Value == true;

        public void LoadSettingsJPK_KR_PD(bool afterChangeEvent)
        {
            var repoRead = _metadataDTOService.Read(out JPK_KR_PD_Settings jpk, _dateProvider.GetCurrentYearId(), new Dictionary<string, object>
            {
                ["ModuleCode"] = ApplicationInfo.ModuleCode
            });
            if (repoRead.IsError is true)
            {
                return;
            }
            if (!afterChangeEvent)
            {
                UnitType = null;
                UnitTypeName = BalanceArrangementName = ProfitAndLossArrangementName = _nieWybrano;

                BalanceArrangementId = jpk != null ? ((ISimpleTypeWrapper<int>)jpk.BalanceArrangement).Value : 0;
                if (BalanceArrangementId > 0)
                {
                    DictionaryElement balanceArrangement = _fKDictionaryElementsService.GetElement("Układy Bilansów", BalanceArrangementId);
                    if (balanceArrangement != null)
                    {
                        BalanceArrangementName = balanceArrangement.Title;
                    }
                }

                ProfitAndLossArrangementId = jpk != null ? ((ISimpleTypeWrapper<int>)jpk.ProfitAndLossArrangement).Value : 0;
                if (ProfitAndLossArrangementId > 0)
                {
                    DictionaryElement profitAndLossArrangement = _fKDictionaryElementsService.GetElement("Układy RZiS", ProfitAndLossArrangementId);
                    if (profitAndLossArrangement != null)
                    {
                        ProfitAndLossArrangementName = profitAndLossArrangement.Title;
                    }
                }

                string unitType = jpk != null ? ((ISimpleTypeWrapper<string>)jpk.UnitType).Value : null;
                if (unitType != null && !string.IsNullOrEmpty(unitType))
                {
                    DictionaryElement jpkUnitType = _fKDictionaryElementsService.
                        GetElements("Typy jednostek JPK_KR_PD").FirstOrDefault(x => x.Shortcut == unitType);

                    if (jpkUnitType != null)
                    {
                        UnitTypeName = jpkUnitType.Title;
                    }
                    UnitType = unitType;
                }
            }

            IsOverrideKRMarkersEnabled = (jpk != null ? jpk.OverrideKRMarkers.Value : false);
        }

        private void OnJpkKrPdSettingsChanged(JpkKrPdSettingsChangedEvent e)
        {
            OnPropertyChanged(nameof(ContextMenuItemsSource));
            LoadSettingsJPK_KR_PD(true);
        }

        private void SetJpkMarkersForSelectedUnitType()
        {
            if (_unitType == null)
            {
                _jpkMarkersForSelectedUnitType = null;
                _descriptions = null;
                return;
            }
                
            var jpkUnitType = (JPK_KR_PD_UnitType)Enum.Parse(typeof(JPK_KR_PD_UnitType), _unitType);
            _jpkMarkersForSelectedUnitType = _jpkMarkersRepository.ReadMarkersForUnit(jpkUnitType);
            _jpkMarkersForSelectedUnitType.AddRange(_jpkMarkersRepository.ReadMarkersForUnit(jpkUnitType, true));
            _descriptions = new Dictionary<string, string>();
        }

        private string GetMarkerDescription(string marker)
        {
            if (string.IsNullOrEmpty(marker))
                return null;

            if (_descriptions == null)
                return null;

            if (_descriptions.TryGetValue(marker, out string result))
                return result;

            result = _jpkMarkersForSelectedUnitType?.Find(m => m.Shortcut == marker)?.Description;
            _descriptions.Add(marker, result);

            return result;
        }

        private string balanceArrangementName;
        private string profitAndLossArrangementName;
        private string unitTypeName;

        public string BalanceArrangementName
        {
            get => balanceArrangementName;
            set
            {
                balanceArrangementName = value;
                OnPropertyChanged(nameof(BalanceArrangementName));
            }
        }

        public string ProfitAndLossArrangementName
        {
            get => profitAndLossArrangementName;
            set
            {
                profitAndLossArrangementName = value;
                OnPropertyChanged(nameof(ProfitAndLossArrangementName));
            }
        }

        public int BalanceArrangementId { get; set; }

        public int ProfitAndLossArrangementId { get; set; }

        public string UnitTypeName
        {
            get => unitTypeName;
            set
            {
                unitTypeName = value;
                OnPropertyChanged(nameof(UnitTypeName));
            }
        }

        public string UnitType
        {
            get => _unitType;
            set
            {
                if (_unitType != value)
                {
                    _unitType = value;
                    OnPropertyChanged(nameof(UnitType));
                    SetJpkMarkersForSelectedUnitType();
                }
            }
        }

        private string _unitType;
        private List<AccountJpkMarkerDTO> _jpkMarkersForSelectedUnitType;

        private const string _nieWybrano = "nie wybrano";
        private Dictionary<string, string> _descriptions;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _eventsDispatcher.Unsubscribe(_eventSubscriptionId);
            }
        }
    }
}
