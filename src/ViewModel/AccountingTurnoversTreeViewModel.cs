/*
 * Loads accounting turnover rows from a repository into a tree and reloads when a filter-applied
 * signal with a matching id arrives. Each signal starts PopulateTreeViewWithParameters on the
 * thread pool. Loads are serialized by a lock-guarded flag, and the latest request received during
 * a load is run when that load ends. Loaded DTOs are mapped to rows stamped with the top plug-in's
 * balance display mode, and later display-mode signals restamp the rows in place. Command plug-ins
 * are turned into a context menu with a nested expand-analytics submenu and are searched for
 * keyboard shortcuts.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Commands;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Tools;
using Sage.PL.Common.Wpf.ViewModels.Base;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Events;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountingTurnoversTreeViewModel : CardIndexViewModel, IAccountingTurnoversTreeViewModel
    {

        #region Fields
        private readonly IMapper _mapper;
        /// <summary>
        /// Separator inside a command header that marks a submenu entry. The text before it names
        /// the parent operation, and the text after it becomes the submenu caption.
        /// </summary>
        const string menuLevelCharacter = "~/!";
        const string expandAnalyticsOperationName = "Rozwiń analityki";
        const string collapseAnalyticsOperationName = "Zwiń analityki";
        private TreeViewLayoutManagerViewModel _layoutManager;
        private List<AccountingTurnoversTreeRow> treeListData;
        private IAccountingTurnoversTreeCardIndexRepository treeCardIndexRepository;
        private Common.Interfaces.IShowMessage showMessage;
        private readonly ILogger _logger;
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Guarded by _loadingLock; true from the moment a load claims the slot until its finally
        /// block clears it.
        /// </summary>
        public bool IsDataLoading = false;
        private readonly object _loadingLock = new object();
        /// <summary>
        /// Holds only the most recent filter requested during a running load; earlier ones are
        /// overwritten and never loaded.
        /// </summary>
        private App.Interfaces.IUniqueElement pendingUniqueElement;
        #endregion

        #region Events
        /// <summary>
        /// Raised only when TreeListData is given a different list instance, which happens once per
        /// finished load.
        /// </summary>
        public event EventHandler TreeListDataChanged;

        public event EventHandler DataLoadingStarted;
        public event EventHandler DataLoadingCompleted;
        /// <summary>
        /// Raised after rows have their DisplayMode changed in place; the list is not replaced, so
        /// TreeListDataChanged would not fire.
        /// </summary>
        public event EventHandler BalancesChanged;
        #endregion
        #region Constructor
        public AccountingTurnoversTreeViewModel(IFactory<IMapper> mapperFactory,
            IAccountingTurnoversTreeCardIndexRepository treeCardIndexRepository,
            Common.Interfaces.IShowMessage showMessage,
            ILogger<AccountingTurnoversTreeViewModel> logger)
        {
            this._mapper = mapperFactory.Get();
            this.treeCardIndexRepository = treeCardIndexRepository;
            this.showMessage = showMessage;
            this._logger = logger;
        }
        #endregion
        #region IAccountingTreeViewBaseViewModel Members
        public string UniqueId { get; set; }
        public ICollectionView Collection { get; set; }
        /// <summary>
        /// kontekstowe polecenia
        /// </summary>
        public List<CardIndexMenuOperation> ContextMenuItemsSource
        {
            get
            {
                // A new list is built from the current Commands on every read, so callers get a
                // fresh menu each time.
                var items = new List<CardIndexMenuOperation>();

                var contextCommands = ChangeICommandPluginToCardIndexMenuOperation(Commands);

                items.AddRange(contextCommands);

                return items;
            }
        }

        #endregion
        public void SetLayoutManager(object layoutManager)
        {
            _layoutManager = (TreeViewLayoutManagerViewModel)layoutManager;
        }
        const int ConstRowIndentValue = 25;
        bool useRowIndent;
        public bool UseRowIndent
        {
            get => useRowIndent;
            // SetLayoutManager must have run before this setter, because the value is pushed to
            // the layout manager. RowIndentValue becomes 25 when true and 0 when false.
            set
            {
                useRowIndent = value;

                RowIndentValue = value ? ConstRowIndentValue : 0;

                OnPropertyChanged(nameof(UseRowIndent));

                _layoutManager.UseRowIndent = useRowIndent;
            }
        }
        int rowIndentValue;
        public int RowIndentValue
        {
            get => rowIndentValue;
            set
            {
                rowIndentValue = value;
                OnPropertyChanged(nameof(RowIndentValue));
            }
        }
        public List<AccountingTurnoversTreeRow> TreeListData
        {
            get => treeListData;
            set
            {
                // Reference comparison: assigning the same list instance again raises no
                // TreeListDataChanged.
                if (treeListData != value)
                {
                    treeListData = value;
                    TreeListDataChanged?.Invoke(this, null);
                }
            }
        }
        bool showAutoFilterRow;
        public bool ShowAutoFilterRow
        {
            get => showAutoFilterRow;
            set
            {
                showAutoFilterRow = value;
                OnPropertyChanged(nameof(ShowAutoFilterRow));
            }
        }
        private async Task<List<AccountingTurnoversTreeRow>> LoadDataFromDatabaseAsync(App.Interfaces.IUniqueElement uniqueElement, CancellationTokenSource tokenSource)
        {
            try
            {
                var list = (await treeCardIndexRepository.ReadPositions(uniqueElement, tokenSource.Token))
                .Select(dto => _mapper.Map<AccountingTurnoversTreeRow>(dto)).ToList();

                // TopPlugin must be an AccountingTurnoversCardIndexTopPluginViewModel here, or the
                // cast throws into the catch below. Every loaded row takes the currently selected
                // display mode, so new rows match the existing view.
                var displayMode = ((AccountingTurnoversCardIndexTopPluginViewModel)TopPlugin).SelectedBalanceDisplayMode;
                foreach (var item in list)
                {
                    item.DisplayMode = displayMode;
                }

                return list;
            }
            catch (Exception exc)
            {
                // Any failure ends here, including cancellation of the token. The error is logged
                // and shown, and an empty list is returned, so the tree is cleared instead of the
                // exception reaching the caller.
                var message = exc.GetMessage(500);
                _logger.LogError(exc, message);
                this.showMessage.ShowError(message, null);
                return new List<AccountingTurnoversTreeRow>();
            }
        }
        public async Task PopulateTreeViewWithParameters(App.Interfaces.IUniqueElement uniqueElement)
        {

            // A call made while a load is running returns at once. The newest such filter is
            // loaded when the running load ends.
            lock (_loadingLock)
            {
                if (IsDataLoading)  // Check if loading is in progress
                {
                    pendingUniqueElement = uniqueElement;
                    return;  // Exit if a load is already in progress
                }
                else
                {
                    IsDataLoading = true;  // Mark as loading
                }
            }

            try
            {
                DataLoadingStarted?.Invoke(this, null);
                // Every load takes a new token, which cancels the previous source's token.
                TreeListData = await this.LoadDataFromDatabaseAsync(uniqueElement, GetNewToken());
                DataLoadingCompleted?.Invoke(this, null);
            }
            finally
            {
                // The flag is cleared and the pending request is taken under the same lock. A
                // request stored just before the flag clears is therefore picked up here rather
                // than lost.
                App.Interfaces.IUniqueElement next;
                lock (_loadingLock)
                {
                    IsDataLoading = false;  // Mark as not loading when done
                    next = pendingUniqueElement;
                    pendingUniqueElement = null;
                }

                // The queued request is loaded by recursion after the flag is cleared, so it
                // claims the slot normally. If more requests arrive meanwhile, only the last one
                // is kept again.
                if (next != null)
                    await PopulateTreeViewWithParameters(next);
            }
        }
        private CancellationTokenSource GetNewToken()
        {//wyświetlaj najnowszą kwotę
            // Cancels the token handed to the previous load before replacing the field, so a load
            // still using the old token sees cancellation.
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
            tokenSource = new CancellationTokenSource();
            return tokenSource;
        }
        public ICommand FindCommand(KeyEventArgs e)
        {
            // Level one key binding
            if (Commands != null)
            {
                foreach (var command in Commands)
                {
                    // Key bindings are read by reflection, so a command type without an
                    // InputBindings property is skipped.
                    var inputBindingsProperty = command.GetType().GetProperty("InputBindings");
                    if (inputBindingsProperty?.GetValue(command) is IEnumerable<InputBinding> inputBindings)
                    {
                        var keyGesture = inputBindings
                            .OfType<KeyBinding>()
                            .FirstOrDefault(x => x.Gesture is KeyGesture key && Keyboard.IsKeyDown(key.Key) && key.Modifiers == e.KeyboardDevice.Modifiers);

                        if (keyGesture != null)
                        {
                            // Returns the plug-in's WrappedCommand, or null if that property is
                            // absent.
                            return (ICommand)command.GetType().GetProperty("WrappedCommand")?.GetValue(command);
                        }
                    }

                }
            }

            // Level two key binding (DomainCommand item)
            var operation = ContextMenuItems?.FirstOrDefault(x => x.HotKey != null && x.HotKey.Key == e.Key && x.HotKey.Modifiers == e.KeyboardDevice.Modifiers);
            // This second pass compares each context-menu item's HotKey with the pressed key
            // itself. Null is returned when neither pass finds a match.
            return operation?.Command;
        }
        #region Overrides

        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            // The top plug-in opens the parameters form: it carries the tree's id, so the form's filter reaches this tree
            if (TopPlugin is App.Interfaces.IUniqueElement topPlugin) topPlugin.UniqueId = UniqueId;
            // An empty or null UniqueId accepts every filter signal; otherwise only signals
            // carrying the same id are handled. The predicate reads UniqueId when each signal
            // arrives, while the top plug-in received the value current at subscription.
            SignalManager.Subscribe<UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>>(OnFilterApplied, arg => string.IsNullOrEmpty(UniqueId) || arg.UniqueId == UniqueId);
            SignalManager.Subscribe<BalancesDisplayModeChangedEvent>(this.OnBalanceDisplayModeChanged, arg => string.IsNullOrEmpty(UniqueId) || arg.UniqueId == UniqueId);
        }

        private void OnFilterApplied(UniqueFilterAppliedEvent<AccountingTurnoversTreeRow> obj)
        {
            // The load runs on the thread pool, and the signal itself is passed as the unique
            // element the repository reads with.
            Task.Run(() => PopulateTreeViewWithParameters(obj));

        }

        private List<CardIndexMenuOperation> ChangeICommandPluginToCardIndexMenuOperation(
            IEnumerable<ICommandPlugin> commands)
        {
            var topCommands = new List<CardIndexMenuOperation>();

            foreach (var item in commands)
            {
                // Only plug-ins whose IsVisibleInContextMenu property, read by reflection and
                // unboxed to bool, is true become menu entries.
                if ((bool)item.GetType().GetProperty("IsVisibleInContextMenu").GetValue(item, null))
                {
                    CardIndexMenuOperation operation = new CardIndexMenuOperation();
                    operation.HeaderInfo = item.HeaderInfo;
                    operation.SecondLevel = 0;
                    operation.CardIndexMenuOperations = null;
                    foreach (var binding in (IEnumerable<InputBinding>)item.GetType().GetProperty("InputBindings").GetValue(item, null))
                    {
                        if (binding.GetType() == typeof(System.Windows.Input.KeyBinding))
                        {
                            // When several KeyBindings exist, the last one sets both the displayed
                            // text and HotKey. The culture-formatted text shows Return as Enter.
                            var inputKeysString = ((System.Windows.Input.KeyGesture)binding.Gesture).GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentUICulture);
                            if (!string.IsNullOrEmpty(inputKeysString))
                            {
                                inputKeysString = inputKeysString.Replace("Return", "Enter");
                            }

                            operation.InputGestureText = inputKeysString;
                            operation.HotKey = (KeyGesture)binding.Gesture;
                        }
                    }
                    operation.Command = (ICommand)item.GetType().GetProperty("WrappedCommand").GetValue(item, null);
                    topCommands.Add(operation);
                }
            }

            if (topCommands != null)
            {
                // Submenu entries are those whose header contains the expand-analytics text
                // followed by the separator, sorted by Order.
                var twoLevelsOperations = topCommands.Where(x => x.HeaderInfo.Contains("Rozwiń analityki" + menuLevelCharacter)).ToList().OrderBy(y => y.Order).ToList();

                // The parent is the entry whose header equals the expand-analytics text exactly;
                // its submenu list is rebuilt on every call.
                var parentCommand = topCommands.Where(x => x.HeaderInfo == expandAnalyticsOperationName).FirstOrDefault();
                parentCommand.SecondLevel = 0;
                parentCommand.CardIndexMenuOperations = new List<CardIndexMenuOperation>();
                foreach (var item in twoLevelsOperations)
                {
                    item.SecondLevel = 1;
                    item.CardIndexMenuOperations = null;
                    // Example: the header "Rozwiń analityki~/!Level 2" splits into two parts, and
                    // the entry is renamed "Level 2" before it moves from the top level into the
                    // parent's submenu.
                    var headers = item.HeaderInfo.Split(new string[] { menuLevelCharacter }, StringSplitOptions.None);
                    item.HeaderInfo = headers[1].ToString();
                    parentCommand.CardIndexMenuOperations.Add(item);
                    // The loop iterates the separate twoLevelsOperations list, so removing entries
                    // from topCommands does not disturb it.
                    topCommands.Remove(item);
                }
            }

            return topCommands;
        }
        private void OnBalanceDisplayModeChanged(BalancesDisplayModeChangedEvent @event)
        {
            // A null TreeListData before the first load is treated as empty, and BalancesChanged
            // still fires.
            foreach (var item in TreeListData ?? Enumerable.Empty<AccountingTurnoversTreeRow>()) 
            {
                item.DisplayMode = @event.DisplayMode;
            }
            BalancesChanged?.Invoke(this, null);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Signal subscriptions are dropped only on explicit disposal, before base disposal
                // runs.
                SignalManager.Unsubscribe();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
