/*
 * Hosts a DevExpress tree list of accounting turnovers. The view model supplies rows and load
 * events; this view shows a loading panel, reads the window parameters into ShowMode and, after
 * each load, recounts aggregates for all visible nodes and for checked visible nodes, which feed
 * custom total-summary rows. Node check state is kept paired with row selection by the mouse,
 * keyboard and select-all handlers, and every check change restarts a one-shot timer so the
 * checked-rows sum is recounted once after a short pause. Children load lazily when a node is
 * expanded, one at a time on a worker task or in bulk through the expander helper, and both paths
 * share the cancellation token sources. The Unloaded handler releases handlers and the expander
 * once.
 */
using AutoMapper;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.DTO;
using Sage.PL.Common.Application.Interfaces;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.CommonDocuments.Client;
using Sage.PL.Company.Interfaces.DependencyInjection;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Entities.Filters;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Commands;
using Sage.PL.FK.Api.Interfaces.DependencyInjection;
using Sage.PL.FK.Api.Interfaces.DictionarySearch;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.DependencyInjection;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Menu.CardIndex.Turnovers;
using Sage.PL.FK.Api.ViewLayer.Menu.CardIndex.Turnovers.Commands;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.DependencyInjection;
using Sage.PL.Navigation;
using Sage.PL.Users.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging.Abstractions;
using Sage.PL.Common.Application;
using Sage.PL.Common.Interfaces.OutsideElements;
using Symfonia.PL.Common.eArchive.DTO;
using Symfonia.PL.Common.eArchive.Enums;

using ICommand = System.Windows.Input.ICommand;
using Timer = System.Timers.Timer;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for AccountingTurnoversTreeCardIndexView.xaml
    /// </summary>
    public partial class AccountingTurnoversTreeCardIndexView : System.Windows.Controls.UserControl, IUniqueElement, IClosingFrame, ICustomZoomAreas, IDisposable
    {
        /// <summary>
        /// Composite format for amount cells and amount summaries. N2 gives group separators and
        /// two decimals in the current culture, so 1234.5 shows as 1,234.50 under an English
        /// culture.
        /// </summary>
        protected static readonly string amountFormatStr = "{0:N2}";
        /// <summary>
        /// Shown instead of an amount on a parent row when only inactive accounts are listed and
        /// that row still has active child accounts (see GetNodeDisplayCover).
        /// </summary>
        private static readonly string zeroInactiveAmountCover = "---";
        /// <summary>
        /// Kind labels that LoadCurrentWindowParams compares with the window parameters to choose
        /// ShowMode. Any other value gives ShowMode.NonSpecified.
        /// </summary>
        private static readonly string inactiveStr = "Nieaktywne";
        private static readonly string activeStr = "Aktywne";
        private static readonly string allStr = "Wszystkie";
        /// <summary>
        /// Set in the constructor to a new GUID string, and the same value is given to the view
        /// model, so both carry one identity.
        /// </summary>
        public string UniqueId { get; set; }
        /// <summary>
        /// Changed only in LoadCurrentWindowParams, which runs when data loading starts. Until then
        /// it keeps its default value.
        /// </summary>
        public ShowMode ShowMode { get; private set; }

        /// <summary>
        /// The setter shows the cancel button while an expansion runs and collapses it when the
        /// expansion ends. The visibility change is sent synchronously to the UI thread, so a
        /// worker that sets this property waits until the dispatcher has run it.
        /// </summary>
        public bool IsExpanding
        {
            get
            {
                return isExpanding;
            }
            set
            {
                isExpanding = value;

                SetCancelButtonVisibility(value ? Visibility.Visible : Visibility.Collapsed);

            }
        }

        /// <summary>
        /// Number handed out by the instances registry when InstancesRegistry is assigned, and
        /// returned to the registry in ClosingFrame.
        /// </summary>
        int myInstanceNumber;
        public int InstanceNumber => myInstanceNumber;
        public int CurrentWorkers { get; private set; }
        /// <summary>
        /// Services injected in the constructor. The date provider and period repository are used
        /// only by the Loaded handler, the memory repository stores the period dictionary, and the
        /// event aggregator carries the account published on Enter.
        /// </summary>
        private readonly IDateProvider _dateProvider;
        private readonly IPeriodRepository _periodRepository;
        private readonly IMemoryElementsRepository _memoryElementsRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAccountingTurnoversTreeViewModel _treeViewModel;
        private readonly IAccountingTurnoversTreeCardIndexRepository _turnoversTreeCardIndexRepository;
        private readonly ILogger _logger;

        /// <summary>
        /// Last parameters read in LoadCurrentWindowParams.
        /// </summary>
        private AccountingTurnoverParameters currentParameters;

        /// <summary>
        /// Rejestr elementów interfejsu
        /// </summary>
        private IInstancesRegistry instancesRegistry;

        /// <summary>
        /// Nodes that were checked while visible, kept in check order by the check-state handler.
        /// UncheckAllNodes uses this list to also uncheck nodes that have since become hidden.
        /// </summary>
        private List<TreeListNode> checkedNodes;
        /// <summary>
        /// Maps amount field names to their display format. It drives both the summary items built
        /// in SetTotalSummaryItems and the cell text set in CustomColumnDisplayText.
        /// </summary>
        private Dictionary<string, string> columnsFormats;
        /// <summary>
        /// Runs bulk expansions over the checked nodes and raises NodesExpansionCompleted when they
        /// finish.
        /// </summary>
        private AsyncTurnoversTreeExpanderHelper nodeExpander;
        //Token używany do anulowania procesu masowego rozwijania węzłów.
        private CancellationTokenSource cancelAllGroupExpandingProcessTokenSource;
        //Token używany do anulowania procesu ręcznego rozwijania węzłów (gdy użytkownik rozwija węzeł balonikiem).
        private CancellationTokenSource cancelAllManualExpandingProcessTokenSource;
        /// <summary>
        /// Layout manager passed to the view model in the constructor.
        /// </summary>
        private TreeViewLayoutManagerViewModel layoutManagerViewModel;
        /// <summary>
        /// Aggregates over checked visible nodes and over all visible nodes.
        /// treeListView_CustomSummary asks them for every total value, so Arrange must reload them
        /// before the control recomputes its totals.
        /// </summary>
        private TreeAccountingTurnoversAggregate selectedNodesAggregate;
        private TreeAccountingTurnoversAggregate allNodesAggregate;
        /// <summary>
        /// One-shot debounce timer for the checked-rows sum (see InitializeTimer and TimerHandler).
        /// </summary>
        private Timer updateTimer;
        private readonly IMapper _mapper;

        /// <summary>
        /// Serialises the calls that start bulk expansions and the worker part of each manual
        /// expansion. As a result, manual child loads run one at a time.
        /// </summary>
        public readonly object _expanderLock = new object();
        /// <summary>
        /// Key plus held modifier pairs (Ctrl+Up, Ctrl+Down). PreviewKeyDown turns them into
        /// view-model commands before any other key handling.
        /// </summary>
        private Tuple<Key, Key>[] keysToCommands = new[]
        {
            new Tuple<Key,Key>(Key.Up, Key.LeftCtrl),
            new Tuple<Key,Key>(Key.Down,Key.LeftCtrl),
        };
        private bool isExpanding;

        /// <summary>
        /// Debounce delay in milliseconds. Check changes that come closer together than 500 ms
        /// cause a single recount, 500 ms after the last one.
        /// </summary>
        private int sumResponseDelay = 500;
        /// <summary>
        /// True while a bulk expansion runs. While it is set, a finishing manual expansion leaves
        /// IsExpanding set and keeps the manual token source, so the cancel button stays visible
        /// for the bulk run.
        /// </summary>
        private bool _isExpandingAll = false;

        /// <summary>
        /// Plain property over the field. The constructor has already passed the instance to the
        /// view model, and a later assignment here does not pass the new one on.
        /// </summary>
        public TreeViewLayoutManagerViewModel LayoutManagerViewModel
        {
            get { return layoutManagerViewModel; }
            set
            {
                layoutManagerViewModel = value;
            }
        }
        /// <summary>
        /// Write-once: the first assignment stores the registry and takes an instance number from
        /// it, and any later assignment throws.
        /// </summary>
        public IInstancesRegistry InstancesRegistry
        {
            set
            {
                if (instancesRegistry == null)
                {
                    instancesRegistry = value;
                    myInstanceNumber = instancesRegistry.Increment();
                    return;
                }
                else
                {
                    throw new Exception("Rejestr instancji został już określony");
                }
            }
        }

        /// <summary>
        /// Gives the view model the layout manager and the shared GUID, stores the services, then
        /// builds the UI through Initialize. The mapper is taken once from the factory and reused
        /// for every child load.
        /// </summary>
        public AccountingTurnoversTreeCardIndexView(IAccountingTurnoversTreeViewModel treeViewModel,
            IAccountingTurnoversTreeCardIndexRepository turnoversTreeCardIndexRepository,
            IDateProvider dateProvider,
            IPeriodRepository periodRepository,
            IMemoryElementsRepository memoryElementsRepository,
            TreeViewLayoutManagerViewModel layoutManagerViewModel,
            IEventAggregator eventAggregator,
            ILogger<AccountingTurnoversTreeCardIndexView> logger,
            IFactory<IMapper> mapperFactory
            )
        {
            // Both steps run before Initialize sets the view model as DataContext.
            treeViewModel.SetLayoutManager(layoutManagerViewModel);
            UniqueId = treeViewModel.UniqueId = Guid.NewGuid().ToString();

            this.layoutManagerViewModel = layoutManagerViewModel;
            this._treeViewModel = treeViewModel;
            this._periodRepository = periodRepository;
            this._memoryElementsRepository = memoryElementsRepository;
            this._dateProvider = dateProvider;
            this._turnoversTreeCardIndexRepository = turnoversTreeCardIndexRepository;
            this._eventAggregator = eventAggregator;
            this._logger = logger;

            this._mapper = mapperFactory.Get();

            Initialize();
        }
        /// <summary>
        /// Set by Initialize and cleared when resources are released. The Unloaded handler checks
        /// it so that cleanup runs only for an initialized view.
        /// </summary>
        protected bool _initialized = false;

        /// <summary>
        /// The flag is tested and set under a lock on the instance, so a repeated call returns at
        /// once. Order matters: the formats must exist before summary items are built,
        /// InitializeComponent creates the controls that later steps wire up, and the node list and
        /// aggregates are created before the tree control handlers that use them are subscribed.
        /// </summary>
        protected void Initialize()
        {
            lock (this)
            {
                if (_initialized)
                {
                    return;
                }
                _initialized = true;
            }

            BuildColumnsFormats();
            InitializeComponent();
            InitializeViewModel();
            InitializeExpander();
            InitializeTimer();

            checkedNodes = new List<TreeListNode>();
            selectedNodesAggregate = new TreeAccountingTurnoversAggregate();
            allNodesAggregate = new TreeAccountingTurnoversAggregate();

            treeListControl.View.FilteringMode = TreeListFilteringMode.Nodes;

            SubscribeTreeControlEvents();
        }


        /// <summary>
        /// Connects the view model's load and data events to this view and binds the tree to its
        /// TreeListData collection. The collection is bound again each time TreeListDataChanged
        /// fires.
        /// </summary>
        private void InitializeViewModel()
        {
            _treeViewModel.TreeListDataChanged += TreeViewModel_TreeListDataChanged;
            _treeViewModel.DataLoadingStarted += TreeViewModel_DataLoadingStarted;
            _treeViewModel.DataLoadingCompleted += TreeViewModel_DataLoadingCompleted;
            _treeViewModel.BalancesChanged += OnBalancesChanged;
            DataContext = _treeViewModel;
            treeListControl.ItemsSource = _treeViewModel.TreeListData;
        }

        /// <summary>
        /// Both token sources are created here because the expand methods and manual expansion read
        /// their tokens. The expander works directly on the tree control, so this must run after
        /// InitializeComponent.
        /// </summary>
        private void InitializeExpander()
        {
            cancelAllGroupExpandingProcessTokenSource = new CancellationTokenSource();
            cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
            nodeExpander = new AsyncTurnoversTreeExpanderHelper(treeListControl);
            nodeExpander.NodesExpansionCompleted += NodeExpander_NodesExpansionCompleted;
        }

        /// <summary>
        /// AutoReset is false, so each Start raises Elapsed only once; TimerHandler restarts the
        /// timer on every check change. Elapsed is raised on a thread-pool thread.
        /// </summary>
        private void InitializeTimer()
        {
            updateTimer = new Timer(sumResponseDelay);
            updateTimer.Elapsed += updateTimerElapsed;
            updateTimer.AutoReset = false;
        }

        /// <summary>
        /// Clears and refills the map, so a repeated call does not hit Dictionary.Add's
        /// duplicate-key exception. Every entry uses the same two-decimal format, and the keys are
        /// also compared with column names in CustomColumnDisplayText.
        /// </summary>
        protected void BuildColumnsFormats()
        {
            if (columnsFormats == null)
            {
                columnsFormats = new Dictionary<string, string>();
            }
            else
            {
                columnsFormats.Clear();
            }

            columnsFormats.Add("DebitOpeningBalance", amountFormatStr);
            columnsFormats.Add("CreditOpeningBalance", amountFormatStr);
            columnsFormats.Add("DebitAmount", amountFormatStr);
            columnsFormats.Add("CreditAmount", amountFormatStr);
            columnsFormats.Add("DebitAmountYTD", amountFormatStr);
            columnsFormats.Add("CreditAmountYTD", amountFormatStr);
            columnsFormats.Add("DebitBalance", amountFormatStr);
            columnsFormats.Add("CreditBalance", amountFormatStr);
        }

        /// <summary>
        /// Wires the display, lifetime, keyboard, filter, mouse, selection and check-state
        /// handlers. UnsubscribeEvents removes most of them again.
        /// </summary>
        private void SubscribeTreeControlEvents()
        {

            treeListView.CustomColumnDisplayText += TreeListView_CustomColumnDisplayText;
            Unloaded += AccountingTurnoversTreeCardIndexView_Unloaded;
            Loaded += AccountingTurnoversTreeCardIndexView_Loaded;
            treeListControl.PreviewKeyDown += TreeListControl_PreviewKeyDown;
            treeListControl.FilterChanged += TreeListControl_FilterChanged;
            treeListView.PreviewMouseLeftButtonDown += TreeListView_PreviewMouseLeftButtonDown;
            treeListControl.SelectionChanged += TreeListControl_SelectionChanged;
            treeListView.NodeCheckStateChanged += treeListNodeChangedEventHandler;
        }

        private TreeListView GetTreeListView()
        {
            return treeListView;
        }

        public TreeListControl GetTreeListControl()
        {
            return treeListControl;
        }

        /// <summary>
        /// In this mode, parent rows may show a cover text instead of an amount, and the summaries
        /// receive the inactive flag (see GetNodeDisplayCover and treeListView_CustomSummary).
        /// </summary>
        public bool IsShowingOnlyInactiveAccounts()
        {
            return ShowMode == ShowMode.InactiveOnly;
        }
        /// <summary>
        /// Clears the bulk flag, drops the expander's pending work, cancels and replaces both token
        /// sources, and then also cancels the new manual source. That source is replaced again when
        /// a manual expansion or the expander completes. Focus then returns to the tree.
        /// </summary>
        public void CancelAllNodeExpansions()
        {
            _isExpandingAll = false;
            nodeExpander?.DisbandAllExpansions();
            CancelAndResetCancellationToken();
            cancelAllManualExpandingProcessTokenSource.Cancel();
            treeListView?.Focus();
        }
        /// <summary>
        /// True while the expander still has queued operations or IsExpanding is set.
        /// </summary>
        public bool IsPendingGroupAction()
        {
            return nodeExpander.PendingOperationsCount > 0 || IsExpanding;
        }

        /// <summary>
        /// Accepts only levels 1 to 5; 0 or 6, for example, return without doing anything. Under
        /// the expander lock it sets both flags and expands the checked visible nodes with the bulk
        /// token. The callback clears both flags when the expander finishes.
        /// </summary>
        public void ExpandToLevelSelectedNodes(int level)
        {
            if (level < 1 || level > 5)
            {
                return;
            }
            lock (_expanderLock)
            {
                _isExpandingAll = true;
                IsExpanding = true;
                nodeExpander.ExpandNodes(
                ExpandConditionActions.ExpandToLevel(level),
                cancelAllGroupExpandingProcessTokenSource.Token,
                () =>
                {
                    IsExpanding = false;
                    _isExpandingAll = false;
                },
                GetSelectedNodes().ToArray()
                );
            }
        }

        /// <summary>
        /// Same pattern as ExpandToLevelSelectedNodes, using the dictionary expand condition and no
        /// level check.
        /// </summary>
        public void ExpandToDictionarySelectedNodes()
        {
            lock (_expanderLock)
            {
                IsExpanding = true;
                _isExpandingAll = true;
                nodeExpander.ExpandNodes(
                    ExpandConditionActions.ExpandToDictionary(),
                    cancelAllGroupExpandingProcessTokenSource.Token,
                    () =>
                    {
                        IsExpanding = false;
                        _isExpandingAll = false;
                    },
                    GetSelectedNodes().ToArray()
                    );
            }
        }

        /// <summary>
        /// Same pattern as ExpandToLevelSelectedNodes, using the without-contractors expand
        /// condition.
        /// </summary>
        public void ExpandWithoutContractorsSelectedNodes()
        {
            lock (_expanderLock)
            {
                IsExpanding = true;
                _isExpandingAll = true;
                nodeExpander.ExpandNodes(
                    ExpandConditionActions.ExpandWithoutContractors(),
                    cancelAllGroupExpandingProcessTokenSource.Token,
                    () =>
                    {
                        IsExpanding = false;
                        _isExpandingAll = false;
                    },
                    GetSelectedNodes().ToArray()
                    );
            }
        }

        /// <summary>
        /// Cancels running expansions before collapsing. A manual child load that sees the
        /// cancellation after its read returns without adding its rows.
        /// </summary>
        public void CollapseAllNodes()
        {
            this.CancelAllNodeExpansions();
            treeListView.CollapseAllNodes();
        }

        /// <summary>
        /// Runs synchronously on the application dispatcher at Render priority, so it can be called
        /// from any thread. Selecting and checking happen between BeginSelection and EndSelection,
        /// so the selection update is applied as one batch.
        /// </summary>
        public void SelectAll()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                treeListControl.BeginSelection();
                treeListControl.SelectAll();
                treeListView.CheckAllNodes();
                treeListControl.EndSelection();
            }
            , System.Windows.Threading.DispatcherPriority.Render);
        }
        /// <summary>
        /// Mirror of SelectAll. It uses this view's UncheckAllNodes, so hidden checked nodes and
        /// the checkedNodes list are cleared as well.
        /// </summary>
        public void UnselectAll()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                treeListControl.BeginSelection();
                treeListControl.UnselectAll();
                UncheckAllNodes();
                treeListControl.EndSelection();
            }
            , System.Windows.Threading.DispatcherPriority.Render);
        }
        /// <summary>
        /// Rows behind the checked visible nodes, in iteration order. A node whose content is not
        /// an AccountingTurnoversTreeRow gives null.
        /// </summary>
        public AccountingTurnoversTreeRow[] GetSelectedRows()
        {
            return GetActiveVisibleCheckedNodes().Select(node => node.Content as AccountingTurnoversTreeRow).ToArray();
        }
        /// <summary>
        /// Checked visible nodes. The expand methods pass them as the roots to expand.
        /// </summary>
        public TreeListNode[] GetSelectedNodes()
        {
            return GetActiveVisibleCheckedNodes().ToArray();
        }

        /// <summary>
        /// Returns the instance number to the registry. Does nothing if no registry was set.
        /// </summary>
        public void ClosingFrame()
        {
            instancesRegistry?.Decrement(myInstanceNumber);
        }

        /// <summary>
        /// Adds every checked visible node to the selection before copying, so the copied rows
        /// include the checked ones along with whatever was already selected.
        /// </summary>
        public void CopyToClipboard()
        {
            GetActiveVisibleCheckedNodes().ForEach(n => treeListControl.SelectItem(n));
            treeListControl.CopyToClipboard();
        }
        /// <summary>
        /// Returns the text that replaces an amount, or an empty string to show the amount. A cover
        /// is returned only in InactiveOnly mode, for a row that is not last level and has active
        /// child accounts. A node without row content counts as last level and is never covered.
        /// Example: when only inactive accounts are listed, a parent with one active child shows
        /// the cover, while its last-level children show their figures.
        /// </summary>
        public string GetNodeDisplayCover(TreeListNode node)
        {
            if (node != null)
            {
                var content = node.Content as AccountingTurnoversTreeRow;
                bool isLastLvl = content?.LastLevel ?? true;

                if (IsShowingOnlyInactiveAccounts() && !isLastLvl && content?.HasActiveChildAccounts == true)
                {
                    return zeroInactiveAmountCover;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Lazily walks the tree's nodes and yields those that are visible and checked. A null
        /// (indeterminate) check state counts as unchecked. Because the walk is lazy, node state is
        /// read only when the result is enumerated, which the callers do on the UI thread.
        /// </summary>
        private IEnumerable<TreeListNode> GetActiveVisibleCheckedNodes()
        {
            TreeListNodeIterator nodeIterator = new TreeListNodeIterator(treeListView.Nodes, true);
            while (nodeIterator.MoveNext())
            {
                if (nodeIterator.Current.IsVisible)
                {
                    if (nodeIterator.Current.IsChecked != null)
                    {
                        if ((bool)nodeIterator.Current.IsChecked)
                        {
                            yield return nodeIterator.Current;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk without the check test. It feeds the all-rows aggregate.
        /// </summary>
        private IEnumerable<TreeListNode> GetActiveVisibleNodes()
        {
            TreeListNodeIterator nodeIterator = new TreeListNodeIterator(treeListView.Nodes, true);
            while (nodeIterator.MoveNext())
            {
                if (nodeIterator.Current.IsVisible)
                {
                    yield return nodeIterator.Current;
                }
            }
        }
        /// <summary>
        /// Unchecks through the view, then unchecks listed nodes that are now hidden, deepest level
        /// first, and empties the list. OrderByDescending buffers the list before the loop runs, so
        /// the check-state handler may remove nodes from checkedNodes during the loop without
        /// disturbing it.
        /// </summary>
        private void UncheckAllNodes()
        {
            treeListView.UncheckAllNodes();

            checkedNodes.Where(n => n.IsVisible == false)
                   .OrderByDescending(n => n.Level)
                   .ForEach(n => n.IsChecked = false);

            checkedNodes.Clear();
        }

        /// <summary>
        /// Builds the parameter passed to view-model commands. Its sources, in this order, are
        /// TreeListGrid, an empty slot, the enclosing CardIndexView found up the visual tree, and
        /// this view.
        /// </summary>
        private CardIndexCommandParam CreateCommandContext()
        {
            CardIndexCommandParam commandContext = new CardIndexCommandParam();
            IEnumerable<object> sources = new List<object>
            {
                TreeListGrid,
                null,
                this.FindAncestor<CardIndexView>(),
                this,
            };
            commandContext.SetSources(sources);
            return commandContext;
        }

        /// <summary>
        /// Recursively turns the expand button on for every row that is not last level, even when
        /// none of its children are loaded yet. Expanding such a row then triggers the lazy load in
        /// TreeListView_NodeExpandingAsync. Rows marked last level are left unchanged.
        /// </summary>
        private static void SetExpandButtons(TreeListNodeCollection nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                var content = node.Content as AccountingTurnoversTreeRow;
                if (content != null && !content.LastLevel)
                {
                    node.IsExpandButtonVisible = DefaultBoolean.True;
                }

                if (node.Nodes.Any())
                {
                    SetExpandButtons(node.Nodes);
                }
            }
        }


        /// <summary>
        /// Cancels and replaces both token sources. Anything still holding an old token sees it
        /// cancelled.
        /// </summary>
        private void CancelAndResetCancellationToken()
        {
            ResetCancellationToken(ref cancelAllGroupExpandingProcessTokenSource);
            ResetCancellationToken(ref cancelAllManualExpandingProcessTokenSource);
        }

        /// <summary>
        /// Cancels and disposes the old source, then creates a new one and writes it back through
        /// ref, so the field itself is replaced. A null source simply gets a new one.
        /// </summary>
        private CancellationToken ResetCancellationToken(ref CancellationTokenSource tokenSource)
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
                tokenSource.Dispose();
            }
            tokenSource = new CancellationTokenSource();
            return tokenSource.Token;
        }
        /// <summary>
        /// Invoke is synchronous at Render priority, so IsExpanding can be set from a worker
        /// thread, which waits until the button has been updated.
        /// </summary>
        private void SetCancelButtonVisibility(Visibility visibility)
        {
            treeListControl.Dispatcher.Invoke(() =>
            {
                CancelAllExpandOperationsButton.Visibility = visibility;
            }
                , System.Windows.Threading.DispatcherPriority.Render);

        }

        /// <summary>
        /// Ustawienie zagregowanych wierszy sumy całkowitej dla kontrolki.
        /// </summary>
        private void SetTotalSummaryItems()
        {
            // Every item is of Custom type, so its value comes from treeListView_CustomSummary,
            // chosen by Tag. Two caption items go in the Account column; after them, each amount
            // field gets an AllRows item and a SelectedRows item, shown in the column named after
            // the field plus Value, for example DebitAmountValue. With 8 formats this gives 2 + 16
            // = 18 items. BeginUpdate and EndUpdate apply the clear and all adds as one change.
            treeListControl.TotalSummary.BeginUpdate();
            treeListControl.TotalSummary.Clear();


            treeListControl.TotalSummary.Add(new TreeListSummaryItem
            {
                SummaryType = DevExpress.Data.SummaryItemType.Custom,
                DisplayFormat = "Suma wszystkich",
                FieldName = "Account",
                Tag = "AllRows"
            });

            treeListControl.TotalSummary.Add(new TreeListSummaryItem
            {
                SummaryType = DevExpress.Data.SummaryItemType.Custom,
                DisplayFormat = "Suma zaznaczonych ({0})",
                FieldName = "Account",
                Tag = "SelectedRows"
            });

            foreach (var pair in columnsFormats)
            {
                treeListControl.TotalSummary.Add(new TreeListSummaryItem
                {
                    SummaryType = DevExpress.Data.SummaryItemType.Custom,
                    DisplayFormat = pair.Value,
                    FieldName = pair.Key,
                    ShowInColumn = pair.Key + "Value",
                    Tag = "AllRows"
                });

                treeListControl.TotalSummary.Add(new TreeListSummaryItem
                {
                    SummaryType = DevExpress.Data.SummaryItemType.Custom,
                    DisplayFormat = pair.Value,
                    FieldName = pair.Key,
                    ShowInColumn = pair.Key + "Value",
                    Tag = "SelectedRows"
                });
            }

            treeListControl.TotalSummary.EndUpdate();
        }
        /// <summary>
        /// Reloads both aggregates from the current visible nodes, then, unless told not to, asks
        /// the control to recompute its totals, which calls treeListView_CustomSummary. It reads
        /// node state, so it runs on the UI thread.
        /// </summary>
        private void ArrangeAndUpdateSummary(bool withTotalSummaryUpdate = true)
        {
            allNodesAggregate.Arrange(GetActiveVisibleNodes().ToArray());
            selectedNodesAggregate.Arrange(GetActiveVisibleCheckedNodes().ToArray());

            if (withTotalSummaryUpdate)
            {
                treeListControl.UpdateTotalSummary();
            }
        }

        /// <summary>
        /// Obsługa timera służącego do opóźnienia aktualizacji wierszy sumujących tabelę o zaznaczone rekordy.
        /// </summary>
        private void TimerHandler()
        {
            // Stop followed by Start restarts the countdown, so each new check change pushes the
            // recount another 500 ms away. Resetting Interval keeps the delay at sumResponseDelay.
            updateTimer.Stop();
            updateTimer.Interval = sumResponseDelay;
            updateTimer.Start();
        }

        /// <summary>
        /// Reads this window's parameters and sets ShowMode from the Kind value by exact,
        /// case-sensitive comparison. Any other label results in NonSpecified.
        /// </summary>
        private void LoadCurrentWindowParams()
        {
            AccountingTurnoverParameters param = _turnoversTreeCardIndexRepository.GetCurrentWindowParams(this);
            if (param.Kind.Value.Equals(activeStr))
            {
                ShowMode = ShowMode.ActiveOnly;
            }
            else if (param.Kind.Value.Equals(inactiveStr))
            {
                ShowMode = ShowMode.InactiveOnly;
            }
            else if (param.Kind.Value.Equals(allStr))
            {
                ShowMode = ShowMode.All;
            }
            else
            {
                ShowMode = ShowMode.NonSpecified;
            }

            currentParameters = param;
        }
        /// <summary>
        /// Runs synchronously at DataBind priority. When the sender is a TreeLayoutManager, it
        /// copies the auto-filter row and row indent settings to the view model. It then hides the
        /// loading panel, reloads the aggregates and rebuilds the summary items.
        /// </summary>
        private void OnLayouChanged(object sender, EventArgs args)
        {
            treeListControl.Dispatcher.Invoke(() =>
            {
                if (sender is TreeLayoutManager tlm)
                {
                    _treeViewModel.ShowAutoFilterRow = tlm.ShowAutoFilterRow;
                    _treeViewModel.UseRowIndent = tlm.UseRowIndent;
                }
                treeListControl.ShowLoadingPanel = false;
                ArrangeAndUpdateSummary(withTotalSummaryUpdate: false);
                SetTotalSummaryItems();
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }
        #region Event handlers

        /// <summary>
        /// Releases resources only once. Disposed stops a second release, and _initialized stops a
        /// release for a view that was never initialized.
        /// </summary>
        private void AccountingTurnoversTreeCardIndexView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!Disposed && _initialized)
            {
                ReleaseResources();
            }
        }

        /// <summary>
        /// Checks run in this order: the Ctrl+Up and Ctrl+Down pairs go to view-model commands;
        /// Enter publishes the focused account; Ctrl+A and Ctrl+O select and clear all; F5, Ctrl+C,
        /// Alt+E and Alt+P go to view-model commands. Only the left Ctrl and left Alt keys are
        /// tested, so the right-hand keys do not trigger these branches.
        /// </summary>
        private void TreeListControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            foreach (var pair in keysToCommands)
            {
                // Stops as soon as an earlier pair has handled the key, so at most one pair
                // command runs.
                if (e.Handled) return;
                if (e.Key == pair.Item1 && Keyboard.IsKeyDown(pair.Item2))
                {
                    // FindCommand receives the raw key event and picks the command. Exceptions
                    // thrown while checking or running it are caught, and the key then stays
                    // unhandled.
                    ICommand command = _treeViewModel.FindCommand(e);
                    CardIndexCommandParam context = CreateCommandContext();
                    try
                    {
                        if (command.CanExecute(context))
                        {
                            command.Execute(context);
                            e.Handled = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Enter publishes the focused row's account through the event aggregator. An invalid
            // or auto-filter row handle skips the publish, but Enter is still marked handled.
            if (e.Key == Key.Return)
            {
                var rowHandle = treeListControl.View.FocusedRowHandle;
                if (rowHandle != DataControlBase.InvalidRowHandle && rowHandle != DataControlBase.AutoFilterRowHandle)
                {
                    string account = ((AccountingTurnoversTreeRow)treeListControl.GetRow(rowHandle)).Account;
                    var eventArg = new AccountingTurnoversTreeViewEventArgs(sender, account, this);
                    _eventAggregator.GetEvent<AccountingTurnoversTreeViewEvent>().Publish(eventArg);
                }

                e.Handled = true;
                return;
            }
            if (e.Key == Key.A && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                SelectAll();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.O && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                UnselectAll();
                e.Handled = true;
                return;
            }

            // Alt+E and Alt+P test E and P as held keys instead of e.Key, because WPF reports
            // Key.System in e.Key while Alt is down. The key is marked handled whenever a command
            // is found, even if it cannot execute.
            if (e.Key == Key.F5 ||
                (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.C) ||
                (Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.E)) ||
                (Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.P))
                )
            {

                ICommand command = _treeViewModel.FindCommand(e);
                if (command != null)
                {
                    try
                    {
                        CardIndexCommandParam context = CreateCommandContext();
                        if (command.CanExecute(context))
                        {
                            command.Execute(context);
                        }
                    }
                    catch
                    {
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Keeps checks in step with arrow-key navigation. With Up or Down held and left Ctrl not
        /// held, all checks are cleared. With Shift, the newly selected nodes are then checked;
        /// otherwise the selection shrinks to the first selected node, which is selected and
        /// checked. Ctrl with an arrow is left to the command mapping.
        /// </summary>
        private void TreeListControl_SelectionChanged(object sender, TreeListSelectionChangedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down))
            {
                if (!Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    treeListControl.BeginSelection();
                    var newSelectedNodes = treeListControl.GetSelectedNodes();
                    UncheckAllNodes();

                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        foreach (var newSelectedNode in newSelectedNodes)
                        {
                            newSelectedNode.IsChecked = true;
                        }
                    }
                    else
                    {
                        treeListControl.UnselectAll();
                        TreeListNode nextSelectedNode = newSelectedNodes.FirstOrDefault();
                        treeListControl.SelectItem(nextSelectedNode);
                        nextSelectedNode.IsChecked = true;
                    }

                    treeListControl.EndSelection();
                }
            }
        }

        /// <summary>
        /// Records nodes checked while visible and unchecks a hidden node as soon as it gets
        /// checked. Unchecked nodes are removed from the list. Every call restarts the debounce
        /// timer.
        /// </summary>
        private void treeListNodeChangedEventHandler(object sender, TreeListNodeEventArgs e)
        {
            if (e.Node.IsChecked.GetValueOrDefault())
            {
                if (e.Node.IsVisible)
                {
                    checkedNodes.Add(e.Node);
                }
                else
                {
                    e.Node.IsChecked = false;
                }
            }
            else
            {
                checkedNodes.Remove(e.Node);
            }

            TimerHandler();
        }
        private void updateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stops the timer before the recount runs on the UI thread.
            updateTimer.Stop();

            // The nodes, the aggregate and UpdateTotalSummary belong to the UI thread, so the
            // recount is queued there at Background priority. The summary is refreshed only when
            // Arrange reports a change.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (selectedNodesAggregate.Arrange(GetActiveVisibleCheckedNodes().ToArray()))
                {
                    treeListControl.UpdateTotalSummary();
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        //Ustawienie slidera w UI pod obecny okres finansowy                
        private void AccountingTurnoversTreeCardIndexView_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load rebuilds the shared PeriodsDictionary from the financial period dates of
            // the current year. The shortcut is each date in yyyy-MM form and the title the same
            // date in MM-yyyy form.
            short year = _dateProvider.GetCurrentYearId();
            ObservableCollection<System.DateTime> start_end_dates = new ObservableCollection<System.DateTime>(_periodRepository.ReadFinancialPeriods(year));           
            List<DictionaryElement> dict = new List<DictionaryElement>();

            foreach (System.DateTime element in start_end_dates)
            {
                dict.Add(new DictionaryElement { Shortcut = element.ToString("yyyy-MM"), Title = element.ToString("MM-yyyy") });
            }

            _memoryElementsRepository.CreateOrUpdateDictionary("PeriodsDictionary", dict);
        }

        /// <summary>
        /// Handles row clicks outside the expand button so that check state and selection stay
        /// paired. Shift selects a range, left Ctrl toggles one node, and a plain click outside the
        /// indent makes a single selection. Each of these branches marks the event handled, so the
        /// tree does not apply its own click selection; clicks in the indent pass through.
        /// </summary>
        private void TreeListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var hi = treeListView.CalcHitInfo(e.OriginalSource as DependencyObject);
            
            // A click on a named FrameworkElement inside the row keeps the current checks and
            // selection instead of clearing them (see the plain-click branch).
            bool isNameEmpty = string.IsNullOrEmpty((e.OriginalSource as FrameworkElement)?.Name);

            if ( hi.InRow && !hi.InNodeExpandButton )
            {
                TreeListNode newSelectedNode = treeListView.GetNodeByRowHandle(hi.RowHandle);
                if( newSelectedNode is not null )
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        treeListControl.BeginSelection();
                        UncheckAllNodes();
                        // Row handles selected before this click anchor the range. Example: with
                        // handles 2 and 5 selected, clicking 8 gives min 2 < 8, so rows 2..8 are
                        // selected; clicking 0 gives min 2 not below 0 and max 5 > 0, so rows
                        // 0..5. With nothing selected, only the clicked row is selected.
                        var previousSelectedblePositions = treeListControl.GetSelectedRowHandles();
                        treeListControl.UnselectAll();

                        if (previousSelectedblePositions.Count() > 0)
                        {
                            if (previousSelectedblePositions.Min() < newSelectedNode.RowHandle)
                            {
                                treeListControl.SelectRange(previousSelectedblePositions.Min(), newSelectedNode.RowHandle);
                            }
                            else if (previousSelectedblePositions.Max() > newSelectedNode.RowHandle)
                            {
                                treeListControl.SelectRange(newSelectedNode.RowHandle, previousSelectedblePositions.Max());
                            }
                            else
                            {
                                treeListControl.SelectRange(newSelectedNode.RowHandle, newSelectedNode.RowHandle);
                            }
                        }
                        else
                        {
                            treeListControl.SelectRange(newSelectedNode.RowHandle, newSelectedNode.RowHandle);
                        }

                        // Checks every node in the new range so that checks match the selection.
                        treeListControl.GetSelectedNodes().ForEach(n => n.IsChecked = true);
                        treeListControl.EndSelection();
                        e.Handled = true;
                        return;
                    }

                    // Left Ctrl toggles the clicked node's check and selection together, leaving
                    // the other nodes as they are.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        treeListControl.BeginSelection();
                        if (newSelectedNode.IsChecked.GetValueOrDefault())
                        {
                            newSelectedNode.IsChecked = false;
                            treeListControl.UnselectItem(newSelectedNode);
                        }
                        else
                        {
                            newSelectedNode.IsChecked = true;
                            treeListControl.SelectItem(newSelectedNode);
                        }
                        treeListControl.EndSelection();
                        e.Handled = true;
                        return;
                    }


                    // Plain click. A click outside the checkbox on an unnamed element first clears
                    // all checks and selection. A node that was checked stays selected and checked
                    // if more than one row was selected and the click was not on its checkbox;
                    // otherwise it is unselected and unchecked. A node that was unchecked is
                    // selected, focused and checked. Example: with three rows selected, a plain
                    // click on one leaves only that row, while a click on its checkbox unchecks
                    // it.
                    if (!hi.InNodeIndent)
                    {


                        treeListControl.BeginSelection();
                        bool wasInCheckedState = newSelectedNode.IsChecked.GetValueOrDefault();
                        // Count taken before the clear below, which would reset it.
                        var selectedItems = treeListControl.SelectedItems.Count;
                        
                        if (!hi.InNodeCheckbox && isNameEmpty)
                        {
                            UncheckAllNodes();
                            treeListControl.UnselectAll();
                        }
                        
                        if (wasInCheckedState)
                        {
                            if (!hi.InNodeCheckbox && selectedItems > 1)
                            {
                                treeListControl.SelectItem(newSelectedNode);
                                newSelectedNode.IsChecked = true;
                            }
                            else
                            {
                                treeListControl.UnselectItem(newSelectedNode);
                                newSelectedNode.IsChecked = false;
                            }
                        }
                        else
                        {
                            treeListControl.SelectItem(newSelectedNode);
                            treeListControl.View.FocusedNode = newSelectedNode;
                            newSelectedNode.IsChecked = true;
                        }
                        treeListControl.EndSelection();
                        e.Handled = true;
                    }

                }

            }
        }

        /// <summary>
        /// Columns named in columnsFormats use their mapped format; decimal values in other columns
        /// use the default amount format. In both cases, a non-empty cover replaces the figure, and
        /// other cells keep their default text. Example: 1234.5 shows as 1,234.50 under an English
        /// culture, or as the cover on a covered parent row.
        /// </summary>
        private void TreeListView_CustomColumnDisplayText(object sender, TreeListCustomColumnDisplayTextEventArgs e)
        {
            if (e.Node == null) return;

            if (columnsFormats.TryGetValue(e.Column.Name, out string format))
            {
                string cover = GetNodeDisplayCover(e.Node);

                if (!string.IsNullOrEmpty(cover))
                {
                    e.DisplayText = cover;
                    return;
                }

                e.DisplayText = string.Format(format, e.Value);
            }

            else if (e.Value is decimal)
            {
                string cover = GetNodeDisplayCover(e.Node);

                if (!string.IsNullOrEmpty(cover))
                {
                    e.DisplayText = cover;
                    return;
                }

                e.DisplayText = string.Format(amountFormatStr, e.Value);
            }
        }


        /// <summary>
        /// Cancels everything and hides the button at once, without waiting for IsExpanding to
        /// change.
        /// </summary>
        private void CancelAllExpandOperationsButton_Click(object sender, RoutedEventArgs e)
        {
            CancelAllNodeExpansions();
            CancelAllExpandOperationsButton.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Invoke runs synchronously, so the handler can be raised from any thread. A new load
        /// first cancels any running expansion, then shows the loading panel and rereads the window
        /// parameters, which sets ShowMode before the completion handler uses it.
        /// </summary>
        private void TreeViewModel_DataLoadingStarted(object sender, EventArgs e)
        {
            treeListControl.Dispatcher.Invoke(() =>
            {
                if (IsExpanding)
                {
                    CancelAllNodeExpansions();
                    CancelAllExpandOperationsButton.Visibility = Visibility.Collapsed;
                }
                treeListControl.ShowLoadingPanel = true;
                LoadCurrentWindowParams();
            }
            );
        }

        /// <summary>
        /// Rebuilds the summary items and binds the current collection again. Expand buttons are
        /// set afterwards, on the nodes produced by that binding.
        /// </summary>
        private void TreeViewModel_TreeListDataChanged(object sender, EventArgs e)
        {

            treeListControl.Dispatcher.Invoke(() =>
            {
                SetTotalSummaryItems();
                treeListControl.ItemsSource = _treeViewModel.TreeListData;
                SetExpandButtons(GetTreeListControl().View.Nodes);
            }
            );

        }

        /// <summary>
        /// Clears the checks and selection left from the previous data, reloads both aggregates and
        /// recomputes the totals. In InactiveOnly mode, the filter popup on unbound decimal columns
        /// is disabled and any filter on them is cleared; in other modes, the default filter popup
        /// is restored.
        /// </summary>
        private void TreeViewModel_DataLoadingCompleted(object sender, EventArgs e)
        {
            treeListControl.Dispatcher.Invoke(() =>
            {
                treeListControl.ShowLoadingPanel = false;
                UnselectAll();
                ArrangeAndUpdateSummary(withTotalSummaryUpdate: true);

                bool isShowInactive = IsShowingOnlyInactiveAccounts();

                foreach (TreeListColumn col in treeListControl.Columns)
                {
                    if (isShowInactive && col.UnboundType == DevExpress.Data.UnboundColumnType.Decimal)
                    {
                        col.FilterPopupMode = FilterPopupMode.Disabled;
                        treeListControl.ClearColumnFilter(col);
                    }
                    else
                    {
                        col.FilterPopupMode = FilterPopupMode.Default;
                    }
                }



            }
            );
        }

        /// <summary>
        /// Filtering changes which nodes are visible, so both aggregates are reloaded. InvokeAsync
        /// queues the recount to run after this handler returns.
        /// </summary>
        private void TreeListControl_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                ArrangeAndUpdateSummary(withTotalSummaryUpdate: true);
            }
            );
        }
        
        /// <summary>
        /// Obsługa agregacji sum częściowych wierszy tabeli.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeListView_CustomSummary(object sender, TreeListCustomSummaryEventArgs e)
        {
            // Answers only the calculation pass of total summaries. Tag selects the aggregate,
            // FieldName the column, and the inactive-only flag is passed on. Items without a Tag
            // get no value here.
            if (e.IsTotalSummary && e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
            {
                if (e.SummaryItem?.Tag != null)
                {
                    bool isShowInactive = ShowMode.Equals(ShowMode.InactiveOnly);

                    if (e.SummaryItem.Tag.Equals("AllRows"))
                    {
                        e.TotalValue = allNodesAggregate.CalculateSummary(e.SummaryItem.FieldName, isShowInactive);
                    }
                    if (e.SummaryItem.Tag.Equals("SelectedRows"))
                    {
                        e.TotalValue = selectedNodesAggregate.CalculateSummary(e.SummaryItem.FieldName, isShowInactive);
                    }
                }
            }

        }

        /// <summary>
        /// Obsługa zdarzenia zezwolenia na rozwinięcie węzła poprzez kliknięcie w balonik. Rozpoczynane asynchroniczne pobieranie informacji o dzieciach z bazy danych.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TreeListView_NodeExpandingAsync(object sender, TreeListNodeAllowEventArgs e)
        {
            if (e.Node == null) return;

            // Loads children only for a row that is not yet expanded, not already loading and has
            // no child nodes. Example: the first click sets IsLoading and starts the task, and a
            // second click during the load returns straight away.
            if (e.Node.Content is AccountingTurnoversTreeRow row && !row.IsExpanded && !row.IsLoading && !e.Node.Nodes.Any())
            {
                row.IsLoading = true;
                IsExpanding = true;
                // The row handle is read here on the UI thread and captured for the task.
                int expandingRowHandle = e.Node.RowHandle;
                // The task body runs under the expander lock. The repository call is waited on
                // synchronously inside the task, the children are mapped to tree rows on the
                // worker, and changes to the collection go back through the dispatcher.
                await Task.Run(() =>
                {
                    lock (this._expanderLock)
                    {
                        // If the token is already cancelled, the task ends cancelled, and the
                        // continuation below resets the row.
                        cancelAllManualExpandingProcessTokenSource.Token.ThrowIfCancellationRequested();

                        int nodeRowHandle = 0;
                        // The node belongs to the UI thread, so its row handle is read there
                        // before the task starts.
                        nodeRowHandle = expandingRowHandle;
                        if (nodeRowHandle >= 0)
                        {
                            var entityChildren = _turnoversTreeCardIndexRepository.ReadChildrenPositions(_mapper.Map<AccountingTurnoversCardIndexDTO>(row), this, cancelAllManualExpandingProcessTokenSource.Token)
                                 .GetAwaiter().GetResult().ToList();

                            List<AccountingTurnoversTreeRow> treeRows = entityChildren
                                            .Select(d => _mapper.Map<AccountingTurnoversTreeRow>(d))
                                            .ToList();
                            // If cancellation arrives during the read, the loaded rows are dropped
                            // and the row is reset. The token source is renewed only when no other
                            // row is still loading, so loads still in progress keep their token.
                            if (cancelAllManualExpandingProcessTokenSource.IsCancellationRequested)
                            {

                                this.Dispatcher.InvokeAsync(() =>
                                {
                                    IsExpanding = false;
                                    row.IsLoading = false;
                                    row.IsExpanded = false;
                                    if (!this._treeViewModel.TreeListData.Any(x => x.IsLoading))
                                    {
                                        cancelAllManualExpandingProcessTokenSource.Dispose();
                                        cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
                                    }
                                });
                                return;
                            }

                            if (treeRows.Any())
                            {
                                // Each new child gets its parent's id in ParentId and inherits its
                                // display mode, which links it to the expanded row.
                                foreach (var by in treeRows)
                                {
                                    by.ParentId = row.Id;
                                    by.DisplayMode = row.DisplayMode;
                                }
                            }


                            // Rows are added and refreshed on the UI thread. IsExpanding is
                            // cleared and the token renewed only when no row is still loading and
                            // no bulk expansion is running. Expand buttons are then set, including
                            // on the new children.
                            this.Dispatcher.InvokeAsync(() =>
                            {
                                _treeViewModel.TreeListData.AddRange(treeRows);
                                treeListControl.RefreshData();
                                row.IsLoading = false;
                                row.IsExpanded = true;
                                if (!this._treeViewModel.TreeListData.Any(x => x.IsLoading) && (!_isExpandingAll))
                                {
                                    cancelAllManualExpandingProcessTokenSource.Dispose();
                                    cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
                                    IsExpanding = false;
                                }

                                SetExpandButtons(GetTreeListView().Nodes);
                            });
                        }
                    }
                }, cancelAllManualExpandingProcessTokenSource.Token
                ).ContinueWith(t =>
                {
                    // When the task faults or is cancelled (for example, the repository throws),
                    // the row is reset so it can be expanded again, and the token source is
                    // renewed if no row is still loading.
                    if (t.IsCanceled || t.IsFaulted)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            int nodeRowHandle = e.Node.RowHandle;
                            row.IsLoading = false;
                            row.IsExpanded = false;
                            if (!this._treeViewModel.TreeListData.Any(x => x.IsLoading))
                            {
                                cancelAllManualExpandingProcessTokenSource.Dispose();
                                cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
                            }
                        });
                    }
                }
                );
                // Also clears IsExpanding here when no row is loading and no bulk run is active.
                // This covers paths where the task ended without reaching the dispatcher update,
                // such as a negative row handle.
                if (!this._treeViewModel.TreeListData.Any(x => x.IsLoading) && (!_isExpandingAll))
                {
                    IsExpanding = false;
                }

            }
        }

        /// <summary>
        /// Called when the expander finishes its bulk work. It clears both flags and renews the
        /// manual token source, which CancelAllNodeExpansions may have left cancelled.
        /// </summary>
        private void NodeExpander_NodesExpansionCompleted()
        {
            IsExpanding = false;
            _isExpandingAll = false;
            cancelAllManualExpandingProcessTokenSource.Dispose();
            cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// The refresh, the recount and the expand-button pass are queued one after another and
        /// each is awaited, so the totals are counted on refreshed data and the buttons are set on
        /// refreshed nodes. Because the method is async void, exceptions here are not returned to
        /// the event raiser.
        /// </summary>
        private async void OnBalancesChanged(object sender, EventArgs e)          
        {   
            await this.Dispatcher.InvokeAsync(() => treeListControl.RefreshData());
            await this.Dispatcher.InvokeAsync(() => ArrangeAndUpdateSummary(withTotalSummaryUpdate: true));                  
            await this.Dispatcher.InvokeAsync(() => SetExpandButtons(GetTreeListView().Nodes));           
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Set when ReleaseResources finishes, whether or not cleanup threw.
        /// </summary>
        public bool Disposed { get; private set; } = false;
        /// <summary>
        /// Closes a window named AccountingTurnoverParameters if one is open. Handlers and the
        /// expander are released by the Unloaded path, not here.
        /// </summary>
        public void Dispose()
        {
            Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.Name == "AccountingTurnoverParameters");
            window?.Close();
        }

        /// <summary>
        /// Unsubscribes the handlers, cancels and disposes the expander, and tells child frames and
        /// the view model that the frame is closing. An exception is logged; the finally block
        /// marks the view as uninitialized and disposed in every case, so Unloaded does not run
        /// this again.
        /// </summary>
        private void ReleaseResources()
        {
            try
            {
                UnsubscribeEvents();
                DisposeServices();
                CleanupHelper.InvokeClosingFrameForChildren(this);
                if (this._treeViewModel is IClosingFrame closingFrame)
                {
                    closingFrame.ClosingFrame();
                }


            }
            catch
            (Exception e)
            {
                _logger?.LogInformation("Nieoczekiwany błąd przy czyszczeniu zasobów Okna Obrotów (" + e.Message + ")");
                _logger?.LogError(e, e.Message);
            }
            finally
            {
                _initialized = false;
                Disposed = true;
            }
        }

        /// <summary>
        /// The null checks let this run even when a control or helper is absent.
        /// </summary>
        private void UnsubscribeEvents()
        {
            this.Loaded -= AccountingTurnoversTreeCardIndexView_Loaded;

            if (nodeExpander != null)
            {
                nodeExpander.NodesExpansionCompleted -= NodeExpander_NodesExpansionCompleted;
            }
            if (this._treeViewModel is not null)
            {
                _treeViewModel.TreeListDataChanged -= TreeViewModel_TreeListDataChanged;
                _treeViewModel.DataLoadingStarted -= TreeViewModel_DataLoadingStarted;
                _treeViewModel.DataLoadingCompleted -= TreeViewModel_DataLoadingCompleted;
                _treeViewModel.BalancesChanged -= OnBalancesChanged;
            }

            if (treeListView is not null)
            {
                treeListView.CustomColumnDisplayText -= TreeListView_CustomColumnDisplayText;
                treeListView.PreviewMouseLeftButtonDown -= TreeListView_PreviewMouseLeftButtonDown;
                treeListView.NodeCheckStateChanged -= treeListNodeChangedEventHandler;
            }

            if (updateTimer is not null)
            {
                updateTimer.Elapsed -= updateTimerElapsed;
            }

            if (treeListControl is not null)
            {
                treeListControl.PreviewKeyDown -= TreeListControl_PreviewKeyDown;
                treeListControl.FilterChanged -= TreeListControl_FilterChanged;
                treeListControl.SelectionChanged -= TreeListControl_SelectionChanged;
            }

        }

        /// <summary>
        /// Expansions are cancelled before the expander is disposed. The format map is then
        /// emptied.
        /// </summary>
        private void DisposeServices()
        {
            if (nodeExpander is not null)
            {
                CancelAllNodeExpansions();
                nodeExpander.Dispose();
            }

            columnsFormats?.Clear();

        }
        #endregion
    }
}
