/*
 * Shows accounts and their JPK markers in a DevExpress tree list, binds the control to a tree view
 * model and loads child rows only when a node is first expanded. The view model raises
 * loading-started, data-changed, loading-completed and error events, and this control moves each
 * one onto the dispatcher to toggle the loading panel, rebind ItemsSource or show a message. Nodes
 * are expanded in two ways. Bulk expansion is handed to an expander helper with the group
 * cancellation token. Single-node expansion in NodeExpanding loads children on background tasks,
 * one at a time behind a one-slot semaphore, and stops on the manual token. IsExpanding and
 * _isExpandingAll are shared by both ways and decide whether the cancel button shows. The mouse
 * and keyboard handlers keep each node's checkbox in step with row selection, and double-clicks on
 * note or marker cells open dialogs whose results are written back into the rows.
 */
using AutoMapper;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.DTO;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Export;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Events;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Views;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for AccountsMarkersTreeCardIndexView.xaml
    /// </summary>
    public partial class AccountsMarkersTreeCardIndexView : UserControl, IClosingFrame, ICustomZoomAreas, IDisposable, IGridDataOperations, ITreeListView, IViewDataProvider, IKeyboardFocusable
    {
        /// <summary>
        /// View model that supplies the rows, parameters and commands; InitializeViewModel makes it
        /// the DataContext and subscribes to its events.
        /// </summary>
        private readonly AccountsMarkersTreeViewModel _treeViewModel;
        private readonly IAccountsMarkersTreeCardIndexRepository _accountsMarkersTreeCardIndexRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAccountsMarkersViewUIService _accountsMarkersViewUIService;
        private readonly ITreeListCardIndexExport<AccountsMarkersTreeCardIndexView, AccountsMarkersParameters> _treeListCardIndexExport;
        /// <summary>
        /// Runs bulk expansions on treeListControl. InitializeExpander creates it after
        /// InitializeComponent, because the control must already exist.
        /// </summary>
        private AsyncAccountMarkersTreeExpanderHelper nodeExpander;
        /// <summary>
        /// Token passed to the expander for bulk expansions. CancelAndResetCancellationToken
        /// cancels it, disposes it and swaps in a new source, so a later bulk expansion does not
        /// start with a token that is already cancelled.
        /// </summary>
        private CancellationTokenSource cancelAllGroupExpandingProcessTokenSource;

        /// <summary>
        /// Token for single-node loads in NodeExpanding. CancelAllNodeExpansions cancels it. A new
        /// source replaces it once no row is loading, or when the expander reports that bulk
        /// expansion has finished.
        /// </summary>
        private CancellationTokenSource cancelAllManualExpandingProcessTokenSource;
        /// <summary>
        /// True while a bulk expansion runs. While it is set, the single-node completion paths
        /// leave IsExpanding alone, because the expander opens those nodes itself and clears the
        /// flag in its own callback.
        /// </summary>
        private bool _isExpandingAll;
        private bool isExpanding;

        /// <summary>
        /// Serializes the start of bulk expansions in ExpandVisibleNodesToLevel and
        /// ExpandVisibleNodes.
        /// </summary>
        public readonly object _expanderLock = new object();

        /// <summary>
        /// Pairs of (pressed key, key that must be held down) for which PreviewKeyDown asks the
        /// view model for a command: Up with LeftCtrl and Down with LeftCtrl.
        /// </summary>
        private Tuple<Key, Key>[] keysToCommands = new[]
        {
            new Tuple<Key,Key>(Key.Up,Key.LeftCtrl),
            new Tuple<Key, Key>(Key.Down, Key.LeftCtrl)
        };

        public AccountsMarkersParameters Parameters { get; set; }
        public bool IsOpened { get; set; }

        /// <summary>
        /// True when the expander still has queued operations or any expansion is flagged, so
        /// callers can tell that group work is still running.
        /// </summary>
        public bool IsPendingGroupAction()
        {
            return nodeExpander.PendingOperationsCount > 0 || IsExpanding;
        }
        /// <summary>
        /// Number of loaders that hold the semaphore. WaitOneSemaphore and ReleaseOneSemaphore
        /// change it while holding a lock on the semaphore object.
        /// </summary>
        public int CurrentWorkers { get; private set; }
        public TreeViewLayoutManagerViewModel LayoutManagerViewModel
        { get { return _layoutManagerViewModel; } set { _layoutManagerViewModel = value; } }
        /// <summary>
        /// The setter also shows or hides the cancel button. SetCancelButtonVisibility uses
        /// Dispatcher.Invoke, so background loaders can set this property too.
        /// </summary>
        public bool IsExpanding
        {
            get => isExpanding;
            set
            {
                isExpanding = value;
                SetCancelButtonVisibility(value ? Visibility.Visible : Visibility.Collapsed);
            }
        }
        /// <summary>
        /// Number of checked nodes. The mouse, selection and Ctrl+Up handlers recompute it and pass
        /// it to ShowSelectedRowsInfoMessageCommand.
        /// </summary>
        public int SelectedRowCount { get; set; }
        private TreeViewLayoutManagerViewModel _layoutManagerViewModel;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private readonly IShowMessage _showMessage;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IMapper _mapper;
        /// <summary>
        /// Created with one slot and a maximum of one, so only one node's children load at any
        /// time.
        /// </summary>
        private readonly Semaphore _childrenSemaphore;

        public AccountsMarkersTreeCardIndexView(AccountsMarkersTreeViewModel treeViewModel,
                                                IAccountsMarkersTreeCardIndexRepository accountsMarkersTreeCardIndexRepository,
                                                IEventAggregator eventAggregator,
                                                IFactory<IMapper> mapperFactory,
                                                TreeViewLayoutManagerViewModel layoutManagerViewModel,
                                                IAccountsMarkersViewUIService accountsMarkersViewUIService,
                                                Microsoft.Extensions.Logging.ILogger<AccountsMarkersTreeCardIndexView> logger,
                                                IShowMessage showMessage,
                                                IApplicationInfo applicationInfo,
                                                ITreeListCardIndexExport<AccountsMarkersTreeCardIndexView, AccountsMarkersParameters> treeListCardIndexExport)
        {
            _treeViewModel = treeViewModel;
            // The layout manager is handed to the view model before Initialize sets the
            // DataContext.
            treeViewModel.SetLayoutManager(layoutManagerViewModel);
            _layoutManagerViewModel = layoutManagerViewModel;
            _logger = logger;
            _showMessage = showMessage;
            _applicationInfo = applicationInfo;
            _accountsMarkersTreeCardIndexRepository = accountsMarkersTreeCardIndexRepository;
            _eventAggregator = eventAggregator;
            _accountsMarkersViewUIService = accountsMarkersViewUIService;
            // The mapper is taken once from the factory; ShowAccountJpkMarkersDialog uses it to
            // turn a row into AccountMarkersAvailabilityArgs.
            _mapper = mapperFactory.Get();
            _childrenSemaphore = new Semaphore(1, 1);

            // Builds the visual tree, view model wiring and expander; the export helper is
            // assigned afterwards because nothing in Initialize uses it.
            Initialize();
            this._treeListCardIndexExport = treeListCardIndexExport;

        }
        protected bool _initialized;
        /// <summary>
        /// Runs its body only once: the check and set of _initialized happen under lock(this), so a
        /// second call returns at once. The order matters. Components are created first, then the
        /// view model wiring, then the expander, which needs treeListControl. Last, the
        /// CommandHelper attached properties register this view and the tree control.
        /// </summary>
        protected void Initialize()
        {
            lock (this)
            {
                if (this._initialized)
                    return;
                this._initialized = true;
            }
            this.InitializeComponent();
            InitializeViewModel();
            InitializeExpander();
            this.SetValue(CommandHelper.MainViewProperty, this);
            this.SetValue(CommandHelper.MainControlProperty, treeListControl);
        }
        private void InitializeViewModel()
        {
            DataContext = _treeViewModel;
            _treeViewModel.TreeListDataChanged += TreeViewModel_TreeListDataChanged;
            _treeViewModel.DataLoadingStarted += TreeViewModel_DataLoadingStarted;
            _treeViewModel.DataLoadingCompleted += TreeViewModel_DataLoadingCompleted;
            _treeViewModel.ErrorOccured += TreeViewModel_ErrorOccured;
            // The tree starts empty; rows appear when the view model raises TreeListDataChanged.
            _treeViewModel.TreeListData.Clear();
            // Both subscriptions use ThreadOption.PublisherThread, so the handlers run on whatever
            // thread published the event; OnNonTaxAccountsChanged therefore moves its work onto
            // the dispatcher itself.
            _treeViewModel.SignalManager.Subscribe<NonTaxAccountsChangedEvent>(OnNonTaxAccountsChanged, Sage.PL.App.Interfaces.Services.EventPubSubScope.GlobalEvent, ThreadOption.PublisherThread, false);
            _treeViewModel.SignalManager.Subscribe<PopupClosedEvent>(OnParametersPopupClosed, Sage.PL.App.Interfaces.Services.EventPubSubScope.GlobalEvent, ThreadOption.PublisherThread, false);
            // Loaded reloads the JPK settings, and Unloaded cancels any expansion that is still
            // running.
            Loaded += AccountsMarkersTreeCardIndexView_Loaded;
            Unloaded += AccountsMarkersTreeCardIndexView_Unloaded;
        }
        /// <summary>
        /// Keyboard focus goes back to the tree once the parameters popup closes.
        /// </summary>
        private void OnParametersPopupClosed(PopupClosedEvent parameters)
        {
            Keyboard.Focus(treeListControl);
        }
        private void InitializeExpander()
        {
            cancelAllGroupExpandingProcessTokenSource = new CancellationTokenSource();
            cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
            nodeExpander = new AsyncAccountMarkersTreeExpanderHelper(treeListControl);
            nodeExpander.NodesExpansionCompleted += NodeExpander_NodesExpansionCompleted;
        }
        public AccountsMarkersParameters GetAccountsMarkersParameters()
        {
            return _treeViewModel.AccountsMarkersParameters;
        }
        public void ClosingFrame()
        {
            IsOpened = false;
        }
        /// <summary>
        /// Starts reloading the tree on the thread pool without awaiting it. The focus and scroll
        /// below therefore act on the nodes present at call time, not on the reloaded rows.
        /// </summary>
        public void RefreshData()
        {
            _ = Task.Run(() => _treeViewModel.PopulateTreeViewWithParametersAsync(_treeViewModel.AccountsMarkersParameters));
            _treeViewModel.LoadSettingsJPK_KR_PD(false);
            Keyboard.Focus(treeListControl);
            if (treeListView.Nodes.Count > 0)
            {
                treeListView.FocusedNode = treeListView.Nodes[0];
                treeListView.ScrollIntoView(0);
            }
        }
        public void ExportToExcel()
        {
            _treeListCardIndexExport.ExportToExcel(this, GetAccountsMarkersParameters());
        }
        public void ExportToPDF()
        {
            _treeListCardIndexExport.ExportToPDF(this, GetAccountsMarkersParameters());
        }
        /// <summary>
        /// Prints the current view, then refreshes the control's data.
        /// </summary>
        public void Print()
        {
            GetTreeListControl().View.Print();
            GetTreeListControl().RefreshData();
        }
        public int VisibleRowCount { get => GetTreeListControl().VisibleRowCount; }
        public bool IsAnyNodeSelected => GetSelectedNodes().Any();

        /// <summary>
        /// Here "selected" means checked: the contents of checked nodes are filtered to type T.
        /// </summary>
        public IList<T> GetSelectedNodesData<T>()
        {
            return TreeListViewHelper.GetNodesContentOfType<T>(GetSelectedNodes()).ToList();
        }
        /// <summary>
        /// Selection in this view is taken from node checkboxes, not from grid row selection.
        /// </summary>
        public IEnumerable<TreeListNode> GetSelectedNodes()
        {
            return TreeListViewHelper.GetCheckedNodes(GetTreeListView());
        }
        public IEnumerable<TreeListNode> GetVisibleNodes()
        {
            return TreeListViewHelper.GetVisibleNodes(GetTreeListView());
        }
        /// <summary>
        /// Repaints every checked row, for example after its row object has been changed.
        /// </summary>
        public void RefreshSelectedNodes()
        {
            GetSelectedNodes().ForEach(n => GetTreeListControl().RefreshRow(n.RowHandle));
        }
        public void SetKeyboardFocus()
        {
            Keyboard.Focus(treeListControl);
        }
        /// <summary>
        /// Dispatcher.Invoke at Render priority runs the work on the UI thread and blocks until it
        /// finishes, so background callers can use this method too. The checked count is reset
        /// along with the check state.
        /// </summary>
        public void UncheckAndUnselectAllNodes()
        {
            Application.Current.Dispatcher.Invoke(
            () =>
            {
                TreeListViewHelper.UncheckAndUnselectAllNodes(GetTreeListControl());
                SelectedRowCount = 0;
            }
            , System.Windows.Threading.DispatcherPriority.Render
            );
        }
        public void CheckAndSelectAllVisibleNodes()
        {
            Application.Current.Dispatcher.Invoke(
            () => TreeListViewHelper.CheckAndSelectAllVisibleNodes(GetTreeListControl())
            , System.Windows.Threading.DispatcherPriority.Render
            );
        }
        /// <summary>
        /// Pending expansions are cancelled before collapsing. Otherwise a load that finishes later
        /// could set IsExpanded on a node again.
        /// </summary>
        public void CollapseAllNodes()
        {
            CancelAllNodeExpansions();
            GetTreeListControl().View.CollapseAllNodes();
        }
        public void CopyToClipboard()
        {
            // The control copies selected rows, so checked visible nodes are first added to the
            // grid selection.
            TreeListViewHelper.GetVisibleCheckedNodes((TreeListView)GetTreeListView()).ForEach(n => { ((TreeListControl)treeListControl).SelectItem(n); });
            GetTreeListControl().CopyToClipboard();
        }
        public object GetFocusedRow()
        {
            return GetTreeListControl().CurrentItem;
        }
        /// <summary>
        /// Clears the bulk flag, stops the expander and swaps in a new group token source. The
        /// manual token is only cancelled here; NodeExpanding or
        /// NodeExpander_NodesExpansionCompleted replace it later. The cancel button click and
        /// Unloaded both call this.
        /// </summary>
        public void CancelAllNodeExpansions()
        {
            _isExpandingAll = false;
            nodeExpander?.StopAllExpansions();
            CancelAndResetCancellationToken();
            cancelAllManualExpandingProcessTokenSource.Cancel();
            treeListView?.Focus();
        }
        private void CancelAndResetCancellationToken()
        {
            ResetCancellationToken(ref cancelAllGroupExpandingProcessTokenSource);
        }

        /// <summary>
        /// Takes the field by ref, so the caller's field ends up holding the new source; the old
        /// one is cancelled and then disposed.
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
        /// Levels below 1 or above 5 are ignored. The checked nodes are copied with ToArray at call
        /// time. The completion callback clears both flags, so the cancel button hides when the
        /// expander finishes.
        /// </summary>
        public void ExpandVisibleNodesToLevel(int level)
        {
            if (level < 1 || level > 5)
                return;
            lock (_expanderLock)
            {
                _isExpandingAll = true;
                IsExpanding = true;
                nodeExpander.ExpandNodes(AccountsMarkersExpandNodesCondition.ExpandToLevel(level), cancelAllGroupExpandingProcessTokenSource.Token, () => { IsExpanding = false; _isExpandingAll = false; }, GetSelectedNodes().ToArray());
            }
        }

        /// <summary>
        /// Accepts two algorithm names, "ToDictionariesAndCardIndexes" and "WithoutContractors".
        /// Each one starts the expander with its own condition, the group token and the checked
        /// nodes.
        /// </summary>
        public void ExpandVisibleNodes(string expandingAlgorithmName)
        {
            lock (_expanderLock)
            {
                IsExpanding = true;
                _isExpandingAll = true;

                switch (expandingAlgorithmName)
                {
                    case "ToDictionariesAndCardIndexes":
                        nodeExpander.ExpandNodes(AccountsMarkersExpandNodesCondition.ExpandToDictionary(), cancelAllGroupExpandingProcessTokenSource.Token, () => { IsExpanding = false; _isExpandingAll = false; }, GetSelectedNodes().ToArray());
                        break;
                    case "WithoutContractors":
                        nodeExpander.ExpandNodes(AccountsMarkersExpandNodesCondition.ExpandWithoutContractors(), cancelAllGroupExpandingProcessTokenSource.Token, () => { IsExpanding = false; _isExpandingAll = false; }, GetSelectedNodes().ToArray());
                        break;
                    default: break;
                }

            }

        }

        /// <summary>
        /// Returns the focused item as T. If the item is null or of another type, the pattern match
        /// fails and an InvalidCastException is thrown.
        /// </summary>
        public T GetFocusedNodeData<T>()
        {
            object currentItem = GetTreeListControl().CurrentItem;
            if (currentItem is T t)
                return t;
            else
                throw new InvalidCastException("Błędne rzutowanie " + typeof(T).Name);
        }
        private TreeListControl GetTreeListControl()
        {
            return treeListControl;
        }
        private TreeListView GetTreeListView()
        {
            return treeListView;
        }
        /// <summary>
        /// Dispatcher.Invoke at Render priority; on the UI thread it runs inline, and on other
        /// threads it waits until the change has been applied.
        /// </summary>
        private void SetCancelButtonVisibility(Visibility visibility)
        {
            treeListControl.Dispatcher.Invoke(
                () => CancelAllExpandOperationsButton.Visibility = visibility
                , System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Builds the parameter for view-model commands: the grid, an empty second slot, the
        /// enclosing CardIndexView and this view, always in that order.
        /// </summary>
        private CardIndexCommandParam CreateCommandContext()
        {
            var param = new CardIndexCommandParam();
            var sources = new List<object>
            {
                this.TreeListGrid,
                null,
                this.FindAncestor<CardIndexView>(),
                this
            };

            param.SetSources(sources);
            return param;
        }

        /// <summary>
        /// Walks every loaded node recursively. A row that is not on the last level and not marked
        /// CantExpand gets a visible expand button even before its children are loaded, which is
        /// what lets NodeExpanding load them on demand. Buttons that are already shown are not
        /// hidden here.
        /// </summary>
        private void SetExpandButtons(TreeListNodeCollection nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                if (node.Content is AccountsMarkersTreeRow row && !row.LastLevel && !row.CantExpand)
                    node.IsExpandButtonVisible = DefaultBoolean.True;
                if (node.Nodes.Any())
                    SetExpandButtons(node.Nodes);
            }
        }

        /// <summary>
        /// Wpisuje nadane znaczniki (Znacznik1 i Znacznik2 albo PD; null - bez zmian) do wierszy węzłów, odświeża ich opisy i wiersze
        /// </summary>
        private void UpdateAndRefreshNodes(((string jpkMarkerKR1, string jpkMarkerKR2, string jpkMarkerPD) markers, JpkMarkersType jpkMarkersType) assigned, List<TreeListNode> nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                if (node.Content is AccountsMarkersTreeRow row)
                {
                    // Any type other than PD, such as OC, writes only the two KR markers. In that
                    // case the PD value in the tuple is ignored, and for PD the KR values are
                    // ignored.
                    if (assigned.jpkMarkersType == JpkMarkersType.PD)
                    {
                        row.JpkMarkerPD = assigned.markers.jpkMarkerPD ?? row.JpkMarkerPD;
                    }
                    else
                    {
                        row.JpkMarkerKR1 = assigned.markers.jpkMarkerKR1 ?? row.JpkMarkerKR1;
                        row.JpkMarkerKR2 = assigned.markers.jpkMarkerKR2 ?? row.JpkMarkerKR2;
                    }

                    // Descriptions are recomputed before RefreshRow so that the repainted row
                    // shows the new marker text.
                    _treeViewModel.SetMarkersDescriptions(row);
                    GetTreeListControl().RefreshRow(node.RowHandle);
                }
            }
        }

        /// <summary>
        /// Shows the view model's error text in a message box titled with the product name.
        /// </summary>
        private void TreeViewModel_ErrorOccured(object sender, MessageEventArgs e)
        {
            _showMessage.ShowError(e.Message, _applicationInfo.ProductNameWithLine);
        }
        private void AccountsMarkersTreeCardIndexView_Loaded(object sender, RoutedEventArgs e)
        {
            _treeViewModel.LoadSettingsJPK_KR_PD(false);
        }

        /// <summary>
        /// Leaving the visual tree stops running expansions, but only when one is flagged.
        /// </summary>
        private void AccountsMarkersTreeCardIndexView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (IsExpanding)
            {
                CancelAllNodeExpansions();
            }
        }

        /// <summary>
        /// When the sender is a TreeLayoutManager, copies its auto-filter-row and row-indent
        /// settings into the view model. The loading panel is hidden in every case, at DataBind
        /// priority.
        /// </summary>
        private void OnLayoutChanged(object sender, EventArgs args)
        {
            treeListControl.Dispatcher.Invoke(() =>
            {
                if (sender is TreeLayoutManager tree)
                {
                    _treeViewModel.ShowAutoFilterRow = tree.ShowAutoFilterRow;
                    _treeViewModel.UseRowIndent = tree.UseRowIndent;
                }

                treeListControl.ShowLoadingPanel = false;
            }
            , System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// A new load cancels running expansions, because their loaders hold row handles that
        /// belong to the data being replaced. The button is hidden directly because cancelling does
        /// not clear IsExpanding.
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
            }
            );
        }
        /// <summary>
        /// Rebinds ItemsSource to the view model's list, then sets expand buttons on the new nodes
        /// so lazy loading can start from them.
        /// </summary>
        private void TreeViewModel_TreeListDataChanged(object sender, EventArgs e)
        {
            treeListControl.Dispatcher.Invoke(() =>
            {
                treeListControl.ItemsSource = _treeViewModel.TreeListData;
                TreeListNodeCollection nodes = GetTreeListControl().View.Nodes;
                SetExpandButtons(nodes);
            }
            );
        }
        /// <summary>
        /// Hides the loading panel and gives the tree keyboard focus again.
        /// </summary>
        private void TreeViewModel_DataLoadingCompleted(object sender, EventArgs e)
        {
            treeListControl.Dispatcher.Invoke(() =>
            {
                treeListControl.ShowLoadingPanel = false;
                Keyboard.Focus(treeListControl);
            }
            );
        }
        /// <summary>
        /// Picks an action from the caption of the column that was double-clicked and acts on the
        /// focused node. Notatka opens the note dialog. Znacznik1 opens the OC marker dialog.
        /// Znacznik2 opens the same dialog, but only for rows whose AccountSubtype is not 0.
        /// Znacznik PD opens the PD dialog. Any exception is shown as a message cut with
        /// GetMessage(500).
        /// </summary>
        private void treeListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is TreeListView treeListView)
                {
                    DevExpress.Xpf.Grid.TreeList.TreeListViewHitInfo hitInfo = treeListView.CalcHitInfo(e.OriginalSource as DependencyObject);
                    if (hitInfo?.Column?.HeaderCaption?.ToString() == "Notatka")
                    {
                        if (treeListView.FocusedNode.Content is AccountsMarkersTreeRow accountMarkerRow)
                        {
                            ShowNoteDialog(accountMarkerRow);
                        }
                    }
                    else if (hitInfo?.Column?.HeaderCaption?.ToString() == "Znacznik1")
                    {
                        TreeListNode treeListNode = treeListView.FocusedNode;
                        if (treeListNode.Content is AccountsMarkersTreeRow accountMarkerRow)
                        {
                            ShowAccountJpkMarkersDialog(accountMarkerRow, JpkMarkersType.OC, treeListNode);
                        }
                    }
                    else if (hitInfo?.Column?.HeaderCaption?.ToString() == "Znacznik2")
                    {
                        TreeListNode treeListNode = treeListView.FocusedNode;
                        if (treeListNode.Content is AccountsMarkersTreeRow accountMarkerRow && accountMarkerRow.AccountSubtype != 0)
                        {
                            ShowAccountJpkMarkersDialog(accountMarkerRow, JpkMarkersType.OC, treeListNode);
                        }
                    }
                    else if (hitInfo?.Column?.HeaderCaption?.ToString() == "Znacznik PD")
                    {
                        TreeListNode treeListNode = treeListView.FocusedNode;
                        if (treeListNode.Content is AccountsMarkersTreeRow accountMarkerRow)
                        {
                            ShowAccountJpkMarkersDialog(accountMarkerRow, JpkMarkersType.PD, treeListNode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _showMessage.ShowError(ex.GetMessage(500));
            }
        }

        /// <summary>
        /// Starts at the parent, so the node itself is not tested, and climbs to the root. It
        /// returns true at the first row whose IsDictionary equals 1.
        /// </summary>
        private bool HasDictionaryAncestor(TreeListNode node)
        {
            node = node.ParentNode;
            while (node != null)
            {
                if (node.Content is AccountsMarkersTreeRow accountMarkerRow
                    && accountMarkerRow.IsDictionary == 1)
                {
                    return true;
                }
                node = node.ParentNode;
            }

            return false;
        }

        /// <summary>
        /// Returns the node's AccountId when some ancestor is a dictionary, otherwise 0. For
        /// example, AccountId 42 under a dictionary returns 42, and without one it returns 0.
        /// </summary>
        private int GetNodesWithDictionaryAncestors(TreeListNode node)
        {
            int nodeWithDictionaryAncestors = 0;
            if (HasDictionaryAncestor(node))
            {
                if (node.Content is AccountsMarkersTreeRow nodeRow)
                {
                    nodeWithDictionaryAncestors = nodeRow.AccountId;
                }
            }
            return nodeWithDictionaryAncestors;
        }

        /// <summary>
        /// Sets HasDictionaryAncestor by comparing the value with the row's own AccountId.
        /// Continuing the example, 42 == 42 gives true and 0 == 42 gives false.
        /// </summary>
        private void SetHasDictionaryAncestorProperty(TreeListNode treeListNode, int nodeWithDictionaryAncestors)
        {
            if (treeListNode.Content is AccountsMarkersTreeRow nodeRow)
                nodeRow.HasDictionaryAncestor = nodeWithDictionaryAncestors == nodeRow.AccountId;
        }

        /// <summary>
        /// Flow for a single row. For OC, HasDictionaryAncestor is set before the row is mapped.
        /// The service then checks whether markers may be assigned and shows its own messages if
        /// they may not. Next the dialog opens. If the user confirms, the chosen ids are assigned,
        /// the returned markers are written into the node, and all checks are cleared.
        /// </summary>
        private void ShowAccountJpkMarkersDialog(AccountsMarkersTreeRow accountMarkerRow, JpkMarkersType jpkMarkersType, TreeListNode treeListNode)
        {
            if (jpkMarkersType == JpkMarkersType.OC)
            {
                int nodeWithDictionaryAncestors = GetNodesWithDictionaryAncestors(treeListNode);
                SetHasDictionaryAncestorProperty(treeListNode, nodeWithDictionaryAncestors);
            }
            var accountsArgs = new List<AccountMarkersAvailabilityArgs>
                {
                    _mapper.Map<AccountMarkersAvailabilityArgs>(accountMarkerRow)
                };

            bool canAssignMarkers = _accountsMarkersViewUIService.CheckCanAssignMarkersToAccountsAndShowMessages(accountsArgs, jpkMarkersType);

            if (canAssignMarkers)
            {
                // The first argument is true only for PD, so the same service dialog covers both
                // marker kinds.
                var dialogResult = _accountsMarkersViewUIService.ShowAccountJpkMarkersDialog
                    (jpkMarkersType == JpkMarkersType.PD,
                     new AccountsArgs(accountMarkerRow?.AccountSubtype ?? 0,
                                  _treeViewModel.UnitType,
                                  accountMarkerRow?.Position1DescriptionExt,
                                  accountMarkerRow?.Position2DescriptionExt,
                                  new List<string>() { accountMarkerRow.Account },
                                  accountMarkerRow?.AccountType,
                                  accountMarkerRow?.JpkMarkerKR1,
                                  accountMarkerRow?.JpkMarkerKR2,
                                  accountMarkerRow?.JpkMarkerPD,
                                  new List<AccountsMarkersTreeRow> { accountMarkerRow }));
                if (!dialogResult.assignMarkers)
                    return;
                // Sends the dialog's three ids along with both arrangement ids. The returned
                // marker tuple, together with the dialog type, decides which row fields
                // UpdateAndRefreshNodes changes.
                var assignedMarkers = _accountsMarkersViewUIService.AssignMarkersToAccounts(new List<AccountsMarkersTreeRow> { accountMarkerRow },
                                                                                            _treeViewModel.BalanceArrangementId,
                                                                                            _treeViewModel.ProfitAndLossArrangementId,
                                                                                            (dialogResult.id1, dialogResult.id2, dialogResult.idPd),
                                                                                            false);

                UpdateAndRefreshNodes((assignedMarkers, jpkMarkersType), new List<TreeListNode>() { treeListNode });

                UncheckAndUnselectAllNodes();
            }
        }

        /// <summary>
        /// Opens the note dialog with a caption built from the account number and shortcut.
        /// Important flag and note are written back only when the dialog returns true. Keyboard
        /// focus goes back to the tree either way.
        /// </summary>
        private void ShowNoteDialog(AccountsMarkersTreeRow accountMarkerRow)
        {
            var noteDialogResult = _accountsMarkersViewUIService.ShowAccountMarkerNoteDialog(accountMarkerRow.YearId, accountMarkerRow.Account, accountMarkerRow.AccountId, "Konto: " +
                                                                                              accountMarkerRow.Account + " " + accountMarkerRow.AccountShortcut);
            if (noteDialogResult.result)
            {
                accountMarkerRow.IsImportantNote = noteDialogResult.important;
                accountMarkerRow.Note = noteDialogResult.note;
            }
            Keyboard.Focus(treeListView);
        }

        /// <summary>
        /// Alt+N arrives as a SystemKey and Ctrl+N as an ordinary Key, so both forms are tested.
        /// Ctrl+C copies the checked rows, Ctrl+O clears all checks, and Ctrl+Up collapses every
        /// node and updates the checked-rows message.
        /// </summary>
        private void treeListView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if ((e.SystemKey == Key.N && e.KeyboardDevice.Modifiers == ModifierKeys.Alt) || (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.N))
            {
                if (GetFocusedRow() is AccountsMarkersTreeRow accountMarkerRow)
                    ShowNoteDialog(accountMarkerRow);
            }
            else if ((e.SystemKey == Key.C || e.Key == Key.C) && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                CopyToClipboard();
            }
            else if ((e.SystemKey == Key.O || e.Key == Key.O) && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                UncheckAndUnselectAllNodes();
                SelectedRowCount = 0;
            }
            else if ((e.SystemKey == Key.Up || e.Key == Key.Up) &&
                        e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                CollapseAllNodes();
                // Counts checked nodes after collapsing, since checks on hidden children remain
                // counted.
                SelectedRowCount = TreeListViewHelper.GetCheckedNodes(GetTreeListView()).Count();
                CommonHostControl.ShowSelectedRowsInfoMessageCommand.Execute(
                   SelectedRowCount,
                    sender as Control
                );
            }

        }

        /// <summary>
        /// Runs on the publisher's thread, so the row updates are moved onto the dispatcher. Added
        /// accounts get NonTaxAccount = true and deleted ones get false. A null event or an empty
        /// list is skipped.
        /// </summary>
        private void OnNonTaxAccountsChanged(NonTaxAccountsChangedEvent eventData)
        {
            GetTreeListControl().Dispatcher.Invoke(() =>
             {
                 if (eventData?.AddedAccounts?.Any() == true)
                 {
                     RefreshNonTaxAccountsChangedRows(eventData.AddedAccounts, true);
                 }
                 if (eventData?.DeletedAccounts?.Any() == true)
                 {
                     RefreshNonTaxAccountsChangedRows(eventData.DeletedAccounts, false);
                 }
             });
        }

        /// <summary>
        /// Each account number is looked up by the Account field. int.MinValue is the control's
        /// handle for "not found", and such accounts are skipped. For a row that is found, the flag
        /// is set on the row, on its visible direct children and recursively on their loaded
        /// descendants, and then every collected handle is repainted. Errors are logged, not shown.
        /// </summary>
        private void RefreshNonTaxAccountsChangedRows(IList<string> changedAccounts, bool added)
        {
            try
            {
                foreach (string account in changedAccounts)
                {
                    int rowHandle = GetTreeListControl().FindRowByValue(nameof(AccountsMarkersTreeRow.Account), account);
                    if (rowHandle != int.MinValue)
                    {
                        List<int> handles = new List<int>();
                        handles.Add(rowHandle);
                        if (GetTreeListControl().GetRow(rowHandle) is AccountsMarkersTreeRow treeRow)
                        {
                            // Visible nodes whose parent row has the same AccountId as the changed
                            // row, that is, its shown direct children.
                            var childNodes = TreeListViewHelper.GetVisibleNodes(GetTreeListControl().View).Where(k => k.ParentNode != null && ((AccountsMarkersTreeRow)k.ParentNode.Content).AccountId == treeRow.AccountId);
                            treeRow.NonTaxAccount = added;
                            foreach (var childRow in childNodes)
                            {
                                if (childRow.ParentNode != null && ((AccountsMarkersTreeRow)childRow.ParentNode.Content).AccountId == treeRow.AccountId)
                                {
                                    (childRow.Content as AccountsMarkersTreeRow).NonTaxAccount = added;
                                    handles.Add(childRow.RowHandle);
                                    // Adds the handles of deeper descendants so they are repainted
                                    // too.
                                    handles.AddRange(UpdateNonTaxInChildNodes(childRow, added));
                                }
                            }
                            handles.ForEach(n => GetTreeListControl().RefreshRow(n));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.GetMessage(500));
            }

        }
        /// <summary>
        /// Cancels everything and hides the button at once instead of waiting for IsExpanding to
        /// change.
        /// </summary>
        private void CancelAllExpandOperationsButton_Click(object sender, RoutedEventArgs e)
        {
            CancelAllNodeExpansions();
            CancelAllExpandOperationsButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Makes clicks keep checkboxes and row selection the same. Shift selects a range, Ctrl
        /// toggles one node, and a plain click replaces the selection. A click that misses the
        /// tree, or lands on the NoteLabel column outside a checkbox, returns early; the grid
        /// handles it and the checked count is not updated.
        /// </summary>
        private void treeListControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(GetTreeListControl());
            var hitInfo = GetTreeListControl().View.CalcHitInfo(position);
            var treeListColumnFieldName = hitInfo?.Column?.FieldName ?? string.Empty;
            if (hitInfo == null || (!hitInfo.InNodeCheckbox && treeListColumnFieldName.Equals("NoteLabel")))
                return;
            // Clicks on an expand button fall through, so the grid can expand or collapse the
            // node.
            if (hitInfo.InRow && !hitInfo.InNodeExpandButton)
            {
                var node = GetTreeListControl().View.GetNodeByRowHandle(hitInfo.RowHandle);
                if (node != null)
                {
                    //range selection by shift
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        GetTreeListControl().BeginSelection();
                        GetTreeListView().UncheckAllNodes();
                        var selectedRows = GetTreeListControl().GetSelectedRowHandles();
                        GetTreeListControl().UnselectAll();                        
                        // The range reaches from the existing selection to the clicked row. If
                        // rows 3..5 are selected and row 8 is clicked, Min 3 < 8 gives 3..8. If
                        // row 1 is clicked, Max 5 > 1 gives 1..5.
                        if (selectedRows.Any())
                        {
                            if (selectedRows.Min() < node.RowHandle)
                                GetTreeListControl().SelectRange(selectedRows.Min(), node.RowHandle);
                            else if (selectedRows.Max() > node.RowHandle)
                                GetTreeListControl().SelectRange(node.RowHandle, selectedRows.Max());
                          
                            else
                                GetTreeListControl().SelectRange(node.RowHandle, node.RowHandle);
                        }
                        else
                            GetTreeListControl().SelectRange(node.RowHandle, node.RowHandle);
                           
                        // Checks are set from the new selection, because all checks were cleared
                        // above.
                        foreach (var nd in GetTreeListControl().GetSelectedNodes())
                            nd.IsChecked = true;
                        GetTreeListControl().EndSelection();

                        // Marked handled so the grid does not apply its own selection over this
                        // one.
                        e.Handled = true;
                    }
                    //extended selection by Ctrl key
                    else if (Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        GetTreeListControl().BeginSelection();
                        // Ctrl+click flips the node's checkbox and its selection together, leaving
                        // the other nodes as they are.
                        if (node.IsChecked.GetValueOrDefault())
                        {
                            node.IsChecked = false;
                            GetTreeListControl().UnselectItem(node);
                        }
                        else
                        {
                            node.IsChecked = true;
                            GetTreeListControl().SelectItem(node);
                        }
                        GetTreeListControl().EndSelection();

                        e.Handled = true;
                    }
                    else if (hitInfo.InNodeIndent == false)
                    {
                        GetTreeListControl().BeginSelection();

                        // State and selection size are read before any clearing, so the toggle
                        // below uses the state from before the click.
                        bool ischecked = node.IsChecked.GetValueOrDefault();
                        int selectedItemsCount = GetTreeListControl().SelectedItems.Count;

                        treeListColumnFieldName = hitInfo?.Column?.FieldName ?? string.Empty;
                        // Only a click on the checkbox or the Account column adds to the current
                        // selection; a click anywhere else clears it first.
                        if (!hitInfo.InNodeCheckbox && !treeListColumnFieldName.Equals("Account"))
                        {
                            GetTreeListView().UncheckAllNodes();
                            GetTreeListControl().UnselectAll();
                        }

                        if (ischecked)
                        {
                            // Suppose three rows are checked and a plain click lands on one of
                            // them outside its checkbox. The clear above removed it from the
                            // selection, so it is selected again and stays as the only checked row
                            // instead of being toggled off.
                            if (!hitInfo.InNodeCheckbox && selectedItemsCount > 1 && !GetTreeListControl().GetSelectedRowHandles().Contains(node.RowHandle))
                            {
                                GetTreeListControl().SelectItem(node);
                                node.IsChecked = true;
                            }
                            else
                            {
                                GetTreeListControl().UnselectItem(node);
                                node.IsChecked = false;
                            }
                        }
                        else
                        {
                            GetTreeListControl().SelectItem(node);
                            GetTreeListControl().View.FocusedNode = node;
                            node.IsChecked = true;
                        }
                        GetTreeListControl().EndSelection();

                        // Clicks on the note and marker columns are not marked handled, so the
                        // grid still processes them.
                        if (
                            treeListColumnFieldName != "NoteLabel"
                            && treeListColumnFieldName != "JpkMarkerKR1"
                            && treeListColumnFieldName != "JpkMarkerKR2"
                            && treeListColumnFieldName != "JpkMarkerPD"
                        )
                            e.Handled = true;
                    }
                }
            }

            // Recounted after every click that gets this far and shown through the host command.
            SelectedRowCount = TreeListViewHelper.GetCheckedNodes(GetTreeListView()).Count();
            CommonHostControl.ShowSelectedRowsInfoMessageCommand.Execute(
                SelectedRowCount,
                sender as Control
            );
        }

        /// <summary>
        /// Arrow-key navigation without Ctrl keeps checks equal to the selection. With Shift, every
        /// selected node is checked. Without Shift, the selection shrinks to its first node, which
        /// is then checked. The checked count is always refreshed.
        /// </summary>
        private void treeListControl_SelectionChanged(object sender, TreeListSelectionChangedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down))
            {
                if (!Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    GetTreeListControl().BeginSelection();
                    var selectedNodes = GetTreeListControl().GetSelectedNodes();
                    GetTreeListView().UncheckAllNodes();
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                        foreach (var nd in selectedNodes)
                            nd.IsChecked = true;
                    else
                    {
                        GetTreeListControl().UnselectAll();
                        var nd = selectedNodes.FirstOrDefault();
                        GetTreeListControl().SelectItem(nd);
                        nd.IsChecked = true;
                    }

                    GetTreeListControl().EndSelection();
                }
            }
            SelectedRowCount = TreeListViewHelper.GetCheckedNodes(GetTreeListView()).Count();
            CommonHostControl.ShowSelectedRowsInfoMessageCommand.Execute(
               SelectedRowCount,
                sender as Control
            );
        }

        /// <summary>
        /// Ctrl+A is swallowed, so the grid's select-all does not run.
        /// </summary>
        private void treeListControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.A && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                e.Handled = true;

            foreach (Tuple<Key, Key> keys in keysToCommands)
            {
                // Stops once a key has been handled, whether by Ctrl+A or by an earlier pair.
                if (e.Handled) return;
                // A pair matches when its first key is pressed while its second is held, for
                // example Up with LeftCtrl.
                if (e.Key == keys.Item1 && Keyboard.IsKeyDown(keys.Item2))
                {
                    ICommand command = _treeViewModel.FindCommand(e);
                    var param = CreateCommandContext();
                    try
                    {
                        if (command.CanExecute(param))
                        {
                            command.Execute(param);
                            e.Handled = true;
                        }
                    }
                    catch { }
                }
            }
            // LeftAlt is excluded, so Ctrl+Alt+O is not treated as clearing the checks.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftAlt) && e.Key == Key.O)
            {
                UncheckAndUnselectAllNodes();
                e.Handled = true;
            }
            else
            {
                // F5, Alt+E, Alt+S and Ctrl+Alt+S are passed to the command that the view model
                // finds for the event; the key counts as handled whenever a command was found.
                if ((e.Key == Key.F5 || (Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.E)) ||
                    (Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.S)) ||
                    (Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.S))) )
                {
                    ICommand command = _treeViewModel.FindCommand(e);
                    if (command != null)
                    {
                        try
                        {
                            var param = CreateCommandContext();
                            if (command.CanExecute(param))
                                command.Execute(param);
                        }
                        catch { }

                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Loads children only for a node that has none loaded yet. The outer Task.Run waits on the
        /// semaphore on a pool thread, so the UI thread never blocks. The inner task reads the row
        /// handle on the UI thread, skips negative handles, loads the rows and appends them. If
        /// loading was cancelled or returned nothing, the node is collapsed instead. An empty
        /// result also hides the expand button and marks the row CantExpand, so it will not be
        /// loaded again.
        /// </summary>
        private async void treeListView_NodeExpanding(object sender, TreeListNodeAllowEventArgs e)
        {
            if (e.Node != null)
            {
                object row = e.Node.Content;
                if (row is AccountsMarkersTreeRow accountLCCRow && !e.Node.Nodes.Any())
                {
                    accountLCCRow.IsLoading = true;
                    accountLCCRow.CantExpand = false;
                    IsExpanding = true;

                    await Task.Run(async () =>
                    {
                        WaitOneSemaphore();
                        await Task.Run(() =>
                        {
                            try
                            {
                                // Gives up before loading if the manual token was already
                                // cancelled.
                                cancelAllManualExpandingProcessTokenSource.Token.ThrowIfCancellationRequested();

                                var rowHandle = 0;
                                // Node properties belong to the UI thread, so the handle is read
                                // with Dispatcher.Invoke.
                                treeListControl.Dispatcher.Invoke(() => rowHandle = e.Node.RowHandle);
                                if (rowHandle >= 0)
                                {
                                    List<AccountsMarkersTreeRow> childRows = _treeViewModel.LoadChildTreeRows(accountLCCRow, _treeViewModel.AccountsMarkersParameters).ToList();
                                    if (cancelAllManualExpandingProcessTokenSource.IsCancellationRequested || childRows.Any() == false)
                                    {
                                        Dispatcher.Invoke(() =>
                                        {
                                            var node = GetTreeListControl().View.GetNodeByRowHandle(rowHandle);
                                            node.IsExpanded = false;
                                            // A running bulk expansion owns IsExpanding, so only a
                                            // manual load clears it here.
                                            if (_isExpandingAll == false)
                                            {
                                                IsExpanding = false;
                                            }
                                            accountLCCRow.IsLoading = false;
                                            // The manual token source is replaced only when no row
                                            // shows loading any more.
                                            if (_treeViewModel.TreeListData.Any(x => x.IsLoading) == false)
                                            {
                                                cancelAllManualExpandingProcessTokenSource.Dispose();
                                                cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
                                            }
                                            if (childRows.Any() == false)
                                            {
                                                node.IsExpandButtonVisible = DefaultBoolean.False;
                                                accountLCCRow.CantExpand = true;
                                            }
                                        });
                                        return;
                                    }

                                    // Ids continue after the largest existing one. If the maximum
                                    // Id is 120 and three children arrive, they get 121, 122 and
                                    // 123, and each ParentId is the expanded row's Id.
                                    var nextId = _treeViewModel.TreeListData.Max(x => x.Id) + 1;
                                    foreach (var childRow in childRows)
                                    {
                                        childRow.Id = nextId;
                                        childRow.ParentId = accountLCCRow.Id;
                                        nextId++;
                                        _treeViewModel.SetMarkersDescriptions(childRow);
                                    }

                                    _treeViewModel.TreeListData.AddRange(childRows);
                                    Dispatcher.Invoke(() =>
                                    {
                                        // Refreshes the data so the control builds nodes for the
                                        // appended rows, then opens the node again using its
                                        // handle.
                                        treeListControl.RefreshData();
                                        GetTreeListControl().View.GetNodeByRowHandle(rowHandle).IsExpanded = true;
                                        accountLCCRow.IsLoading = false;
                                        if (_treeViewModel.TreeListData.Any(x => x.IsLoading) == false)
                                        {
                                            if (_isExpandingAll == false)
                                            {
                                                cancelAllManualExpandingProcessTokenSource.Dispose();
                                                cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();

                                                IsExpanding = false;
                                            }
                                        }
                                        // Runs over the whole tree, so the new children also get
                                        // expand buttons.
                                        SetExpandButtons(GetTreeListView().Nodes);
                                    });
                                }
                            }
                            catch (OutOfMemoryException)
                            {
                                // When the list grows too large, the control is given an empty
                                // list, the user is told to narrow the account mask, and the tree
                                // is reloaded.
                                Dispatcher.Invoke(() =>
                                {
                                    treeListControl.ItemsSource = new List<AccountsMarkersTreeRow>();
                                    _showMessage.ShowError("Program nie mógł rozwinąć wszystkich kont, ponieważ lista kont (wraz z elementami kartotek/słowników) jest za długa." + Environment.NewLine + Environment.NewLine
                                                        + "Zawęź listę kont za pomocą pola 'Konto/maska' w oknie parametrów.", _applicationInfo.ProductNameWithLine);

                                    RefreshData();
                                });
                            }
                            catch (Exception ex)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    var rowHandle = e.Node.RowHandle;

                                    accountLCCRow.IsLoading = false;
                                    if (_treeViewModel.TreeListData.Any(x => x.IsLoading) == false)
                                    {
                                        cancelAllManualExpandingProcessTokenSource.Dispose();
                                        cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
                                    }
                                    GetTreeListControl().View.GetNodeByRowHandle(rowHandle).IsExpanded = false;
                                    _showMessage.ShowError(ExceptionExtensionsMethods.GetMessage(ex, 500));
                                });
                            }
                            finally
                            {
                                ReleaseOneSemaphore();
                            }
                        }, cancelAllManualExpandingProcessTokenSource.Token)
                        .ContinueWith((t) =>
                        {
                            if (t.IsCanceled || t.IsFaulted)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    ReleaseOneSemaphore();
                                    int rowHandle = e.Node.RowHandle;
                                    accountLCCRow.IsLoading = false;
                                    if (_treeViewModel.TreeListData.Any(x => x.IsLoading) == false)
                                    {
                                        cancelAllManualExpandingProcessTokenSource.Dispose();
                                        cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
                                    }
                                    GetTreeListControl().View.GetNodeByRowHandle(rowHandle).IsExpanded = false;
                                }
                                );
                            }
                        }
                        );
                    });
                    // Runs after both tasks finish; the await resumes on the UI context. The row
                    // stops showing as loading, and when no row is loading and no bulk expansion
                    // runs, IsExpanding is cleared.
                    accountLCCRow.IsLoading = false;
                    if (_treeViewModel.TreeListData.Any(x => x.IsLoading) == false)
                    {
                        if (_isExpandingAll == false)
                        {
                            IsExpanding = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called by the expander when bulk expansion is done. It clears both flags and replaces
        /// the manual token source, which the cancel path may have left cancelled.
        /// </summary>
        private void NodeExpander_NodesExpansionCompleted()
        {
            IsExpanding = false;
            _isExpandingAll = false;
            cancelAllManualExpandingProcessTokenSource.Dispose();
            cancelAllManualExpandingProcessTokenSource = new CancellationTokenSource();
        }

        #region IDisposable

        #region Fields
        private bool _disposed;
        #endregion

        #region Protected Methods
        /// <summary>
        /// Runs only once. It closes a window named "AccountsMarkersParameters" if one is open,
        /// removes the event handlers, and disposes the view model and the semaphore.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.Name == "AccountsMarkersParameters")?.Close();
                    _treeViewModel.TreeListDataChanged -= TreeViewModel_TreeListDataChanged;
                    _treeViewModel.DataLoadingStarted -= TreeViewModel_DataLoadingStarted;
                    _treeViewModel.DataLoadingCompleted -= TreeViewModel_DataLoadingCompleted;
                    _treeViewModel.ErrorOccured -= TreeViewModel_ErrorOccured;
                    nodeExpander.NodesExpansionCompleted -= NodeExpander_NodesExpansionCompleted;
                    _treeViewModel.Dispose();
                    this.Loaded -= AccountsMarkersTreeCardIndexView_Loaded;
                    this.Unloaded -= AccountsMarkersTreeCardIndexView_Unloaded;
                    this._childrenSemaphore.Dispose();
                }
            }
            _disposed = true;
        }
        #endregion

        #region Public Methods
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion

        /// <summary>
        /// Returns a view-model value chosen by name, cast to T; any other name throws
        /// NotImplementedException. When the value is a boxed value type, the cast unboxes it, so T
        /// must be exactly that type.
        /// </summary>
        public T GetData<T>(string name)
        {
            object rv;
            switch (name)
            {
                case "BalanceArrangementId":
                    rv = _treeViewModel.BalanceArrangementId;
                    break;
                case "ProfitAndLossArrangementId":
                    rv = _treeViewModel.ProfitAndLossArrangementId;
                    break;
                case "UnitType":
                    rv = _treeViewModel.UnitType;
                    break;
                case "ShowOnlyAssignedPositions":
                    rv = _treeViewModel.ShowOnlyAssignedPositions;
                    break;
                default:
                    throw new NotImplementedException();
            }

            return (T)rv;
        }

        /// <summary>
        /// Blocks the calling thread until the single slot is free, then increments CurrentWorkers.
        /// Exceptions are logged instead of thrown.
        /// </summary>
        private void WaitOneSemaphore()
        {
            try
            {
                _childrenSemaphore.WaitOne();
                lock (_childrenSemaphore)
                {
                    CurrentWorkers++;
                }
            }
            catch (SemaphoreFullException)
            {
                _logger.LogError("Maksymalna wartość dla semafora");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }
        /// <summary>
        /// Frees the slot and decrements CurrentWorkers. A Release that would go past the maximum
        /// of one throws SemaphoreFullException. That exception is logged, and the count stays as
        /// it was, because the decrement comes after Release.
        /// </summary>
        private void ReleaseOneSemaphore()
        {
            try
            {
                _childrenSemaphore.Release(1);
                lock (_childrenSemaphore)
                {
                    CurrentWorkers--;
                }
            }
            catch (SemaphoreFullException)
            {
                _logger.LogError("Maksymalna wartość dla semafora");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Unlike the visible-node filter in RefreshNonTaxAccountsChangedRows, this goes through
        /// every loaded child, including collapsed ones. It returns their handles in depth-first
        /// order so they can be repainted.
        /// </summary>
        private List<int> UpdateNonTaxInChildNodes(TreeListNode node,bool added)
        {
            List<int> handles = new List<int>();
            foreach (TreeListNode childRow in node.Nodes) {
                (childRow.Content as AccountsMarkersTreeRow).NonTaxAccount = added;
                handles.Add(childRow.RowHandle);
                handles.AddRange(UpdateNonTaxInChildNodes(childRow, added));
            }
            return handles;
        }
    }
}
