/*
 * Shows financial statement rows in a DevExpress tree list and lets the user check rows, copy
 * them, expand or collapse them, and export them to an Excel file. The constructor sets the view
 * model as DataContext, builds the columns, hooks the tree list and keyboard handlers, and
 * subscribes to a Prism PubSubEvent of FinancialStatementAction, through which other code asks
 * this view to rebuild columns, refresh, expand or export. Row checkboxes and the item IsSelected
 * flag are kept in step by the check-state handler and by the recursive select and unselect
 * helpers, and copying reads IsSelected to decide what goes to the clipboard. Data loading starts
 * only in the Loaded handler, and ClosingFrame undoes the subscriptions and disposes the view
 * model when the frame closes. Most handlers catch their own exceptions and report them through
 * IShowMessage instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Widok dla karty indeksów zestawień finansowych
    /// </summary>
    public partial class FinancialStatementsCardIndexView : UserControl, IClosingFrame, ICustomZoomAreas
    {
        /// <summary>
        /// View model set as DataContext; it supplies columns, parameters, data refresh and unbound
        /// column values, and is disposed in ClosingFrame.
        /// </summary>
        private readonly FinancialStatementsCardIndexViewModel _viewModel;
        /// <summary>
        /// Single channel for the error and question dialogs used by the catch blocks and the
        /// export flow of this view.
        /// </summary>
        private readonly IShowMessage _showMessageService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Event fetched once in the constructor, so Subscribe and Unsubscribe both work on the
        /// same event object.
        /// </summary>
        private PubSubEvent<FinancialStatementAction> _event;

        /// <summary>
        /// A new GUID string is made for each view instance, so two open cards of this type get
        /// different ids.
        /// </summary>
        public string UniqueId { get; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Text placed in the Name column of the total row by FinancialStatementCustomSummary.
        /// </summary>
        private const string TotalBilenceText = "Aktywa - Pasywa";
        public FinancialStatementsCardIndexView(FinancialStatementsCardIndexViewModel viewModel, IShowMessage showMessageService, IEventAggregator eventAggregator)
        {
            _viewModel = viewModel;
            _showMessageService = showMessageService;
            _eventAggregator = eventAggregator;
            _event = _eventAggregator.GetEvent<PubSubEvent<FinancialStatementAction>>();

            // InitializeComponent must run first: the calls below read treeListControl, which
            // comes from the XAML, and they skip their work while it is null.
            InitializeComponent();

            this.DataContext = _viewModel;
            // Columns are built before the view is loaded; InitializeColumns shows an error and
            // then rethrows, so a column failure escapes the constructor.
            InitializeColumns();
            // Data loading runs in OnViewLoaded, not in the constructor.
            this.Loaded += OnViewLoaded;

            SetupTreeListControl();

            // Subscribed last, after the tree list handlers are attached, so a published
            // GenerateColumns or RefreshTreeList action finds a configured view.
            SubscribeToEvents();
        }

        /// <summary>
        /// This is async void because it is an event handler; the exception from the awaited
        /// initialization must be caught here, since no caller can observe it.
        /// </summary>
        private async void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                treeListControl.ShowLoadingPanel = true;
                // The parameters window is opened while the loading panel is already visible and
                // before the asynchronous initialization starts.
                _viewModel.ShowParametersWindow();
                await _viewModel.InitializeAsync();
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas inicjalizacji widoku: {ex.Message}");
            }
            finally
            {
                // The loading panel is hidden on success and on failure alike.
                treeListControl.ShowLoadingPanel = false;
            }
        }

        /// <summary>
        /// Konfiguruje TreeListControl i podłącza obsługę zdarzeń CheckboxHelper
        /// </summary>
        private void SetupTreeListControl()
        {
            // If the control or its view is missing, nothing is configured and no keyboard
            // shortcuts are hooked.
            TreeListView treeListView = treeListControl?.View;
            if (treeListView != null)
            {
                Helpers.FinancialStatementsTreeListConfiguration.ConfigureTreeListView(treeListView);

                treeListView.CustomUnboundColumnData += OnCustomUnboundColumnData;
                treeListView.NodeCheckStateChanged += OnNodeCheckStateChanged;
                
                // PreviewKeyDown is the tunnelling event, so these shortcuts are seen before the
                // tree list handles the same keys; Ctrl+C, for example, reaches CopyToClipboard
                // here first.
                this.PreviewKeyDown += OnPreviewKeyDown;
            }
        }

        private void OnNodeCheckStateChanged(object sender, TreeListNodeEventArgs e)
        {
            try
            {
                // Mirrors the checkbox into the item's IsSelected, which GetSelectedNodes later
                // reads; nodes whose content is not a FinancialStatementTreeItem are ignored.
                if (e.Node?.Content is FinancialStatementTreeItem item)
                {
                    item.IsSelected = e.Node.IsChecked;
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas zmiany stanu checkbox: {ex.Message}");
            }
        }

        /// <summary>
        /// Obsługuje skróty klawiszowe w TreeListControl
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The modifier tests are bitwise, so extra modifiers do not stop a match:
                // Ctrl+Shift+A also selects all. Setting Handled keeps the tree list from acting
                // on the same keys itself.
                if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    SelectAllNodes();
                    e.Handled = true;
                }
                else if (e.Key == Key.O && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    UnselectAllNodes();
                    e.Handled = true;
                }
                else if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    CopyToClipboard();
                    e.Handled = true;
                }
                else if (e.Key == Key.Down && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    ExpandAllNodes();
                    e.Handled = true;
                }
                else if (e.Key == Key.Up && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    CollapseAllNodes();
                    e.Handled = true;
                }
                else if (e.Key == Key.E && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                {
                    // Alt+E reopens the parameters window.
                    _viewModel?.ShowParametersWindow();
                    e.Handled = true;
                }
                else if (e.Key == Key.F5)
                {
                    // F5 starts the refresh on a thread-pool task without awaiting it, so the key
                    // handler returns at once; errors are caught inside the task because the outer
                    // catch cannot see them.
                    Task.Run(async () => 
                    {
                        try
                        {
                            await _viewModel?.RefreshDataAsync();
                        }
                        catch (Exception ex)
                        {
                            _showMessageService.ShowError($"Błąd podczas odświeżania: {ex.Message}");
                        }
                    });
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas obsługi skrótu klawiszowego: {ex.Message}");
            }
        }

        /// <summary>
        /// Copies the checked rows if any exist, otherwise every row. Checked rows replace the grid
        /// selection before copying and stay selected afterwards; in the fallback branch the whole
        /// grid is selected, copied, then unselected, so the user's previous selection is lost
        /// either way.
        /// </summary>
        public void CopyToClipboard()
        {
            try
            {
                var treeListView = treeListControl?.View;
                if (treeListView != null)
                {
                    var selectedNodes = GetSelectedNodes(treeListView);
                    if (selectedNodes.Any())
                    {
                        // BeginSelection and EndSelection batch the selection changes into one
                        // update.
                        treeListControl.BeginSelection();
                        treeListControl.UnselectAll();
                        foreach (var selectedNode in selectedNodes)
                        {
                            treeListControl.SelectItem(selectedNode);
                        }
                        treeListControl.EndSelection();
                        treeListControl.CopyToClipboard();
                    }
                    else
                    {
                        treeListControl.BeginSelection();
                        treeListControl.SelectAll();
                        treeListControl.CopyToClipboard();
                        treeListControl.UnselectAll();
                        treeListControl.EndSelection();
                    }
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas kopiowania do schowka: {ex.Message}");
            }
        }

        /// <summary>
        /// Collects nodes whose item has IsSelected true, walking every root depth-first and
        /// visiting a parent before its children.
        /// </summary>
        private IEnumerable<TreeListNode> GetSelectedNodes(TreeListView view)
        {
            var selectedNodes = new List<TreeListNode>();
            
            foreach (TreeListNode node in view.Nodes)
            {
                CollectSelectedNodesRecursively(node, selectedNodes);
            }
            
            return selectedNodes;
        }

        /// <summary>
        /// A node whose content does not match or is unselected is not added, but its children are
        /// still visited.
        /// </summary>
        private void CollectSelectedNodesRecursively(TreeListNode node, List<TreeListNode> selectedNodes)
        {
            if (node?.Content is FinancialStatementTreeItem item)
            {
                if (item.IsSelected == true)
                {
                    selectedNodes.Add(node);
                }
            }
            
            foreach (TreeListNode childNode in node.Nodes)
            {
                CollectSelectedNodesRecursively(childNode, selectedNodes);
            }
        }

        /// <summary>
        /// Checks every node at every depth and also sets each item's IsSelected directly, without
        /// relying on NodeCheckStateChanged to do it.
        /// </summary>
        private void SelectAllNodes()
        {
            try
            {
                var treeListView = treeListControl?.View;
                if (treeListView != null)
                {
                    foreach (TreeListNode node in treeListView.Nodes)
                    {
                        SetNodeCheckStateRecursively(node, true);
                    }
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas zaznaczania wszystkich elementów: {ex.Message}");
            }
        }

        private void UnselectAllNodes()
        {
            try
            {
                var treeListView = treeListControl?.View;
                if (treeListView != null)
                {
                    foreach (TreeListNode node in treeListView.Nodes)
                    {
                        SetNodeCheckStateRecursively(node, false);
                    }
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas odznaczania wszystkich elementów: {ex.Message}");
            }
        }

        /// <summary>
        /// Setting both the checkbox and the item flag keeps the two in step for GetSelectedNodes;
        /// a null node ends that branch of the recursion.
        /// </summary>
        private void SetNodeCheckStateRecursively(TreeListNode node, bool isChecked)
        {
            if (node == null) return;

            node.IsChecked = isChecked;

            if (node.Content is FinancialStatementTreeItem item)
            {
                item.IsSelected = isChecked;
            }

            foreach (TreeListNode childNode in node.Nodes)
            {
                SetNodeCheckStateRecursively(childNode, isChecked);
            }
        }

        /// <summary>
        /// The view model supplies the unbound column values; a failure is reported each time the
        /// grid asks for a value.
        /// </summary>
        private void OnCustomUnboundColumnData(object sender, TreeListUnboundColumnDataEventArgs e)
        {
            try
            {
                _viewModel.HandleColumnData(e);
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas przetwarzania danych kolumny: {ex.Message}");
            }
        }

        /// <summary>
        /// Fills the total row only in the Finalize pass of a total summary. Items tagged "AllRows"
        /// are the only ones this handler changes. The total row is shown only in the balance sheet
        /// arrangement.
        /// </summary>
        private void FinancialStatementCustomSummary(object sender, TreeListCustomSummaryEventArgs e)
        {
            if (e.IsTotalSummary && e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
            {
                // The tag is compared as a string; a missing tag gives null, so the item is
                // skipped.
                var tag = e.SummaryItem?.Tag?.ToString();
                if (tag == "AllRows")
                {
                    // The arrangement type is read once and reused both for the amount branch and
                    // for ShowTotalSummary at the end.
                    var accountingArrangement = _viewModel.FinancialStatementsParameters.AccountingArrangement.Type;
                    if (e.SummaryItem.FieldName.StartsWith("Amount") && accountingArrangement == AccountingArrangementType.balance)
                    {
                        var view = sender as TreeListView;
                        // The digits after Amount become the index into Amounts: FieldName Amount3
                        // gives index 3 and Amount12 gives 12. A name such as AmountTotal has no
                        // digits, so the match fails and TotalValue is left unset.
                        var match = Regex.Match(e.SummaryItem.FieldName, @"Amount(\d+)");
                        if (match.Success && int.TryParse(match.Groups[1].Value, out var amountIndex))
                        {
                            decimal totalEv;
                            totalEv = 0;
                            if (_viewModel.FinancialStatementsParameters.AccountingArrangement.Type == AccountingArrangementType.balance)
                            {
                                decimal aktywa = 0;
                                decimal pasywa = 0;
                                foreach (TreeListNode node in view.Nodes)
                                {
                                    // Only root rows count. The assets root gives assets and the
                                    // liabilities root gives liabilities. If several roots share a
                                    // side, the last one wins. A root whose Amounts is null or too
                                    // short for the index adds nothing, so its side stays 0.
                                    if (node.Level == 0)
                                    {
                                        var itemInternal = node.Content as Sage.PL.FK.Api.ViewLayer.ViewModel.FinancialStatementTreeItem;
                                        if (itemInternal != null && itemInternal.Amounts != null && amountIndex < itemInternal.Amounts.Length)
                                        {
                                            if (itemInternal.BRWStrona == BusinessLayer.Enums._BRWStrona.brwsAktywa)
                                                aktywa = itemInternal.Amounts[amountIndex];
                                            else if (itemInternal.BRWStrona == BusinessLayer.Enums._BRWStrona.brwsPasywa)
                                                pasywa = itemInternal.Amounts[amountIndex];
                                        }
                                    }
                                }
                                // Worked number: assets 1500 and liabilities 1200 give 300. With
                                // no liabilities root, the total equals the assets value.
                                totalEv = aktywa - pasywa;
                            }
                            // The difference is written even when no root supplied a value, in
                            // which case the total is 0.
                            e.TotalValue = totalEv;
                        }
                    }
                    else if (e.SummaryItem.FieldName == "Name")
                    {
                        // Wyświetl dynamiczny tekst sumy
                        e.TotalValue = TotalBilenceText;
                    }
                    // Pokazywanie danych podsumowania w zależności od typu arrangementu
                    view.ShowTotalSummary = accountingArrangement == AccountingArrangementType.balance;
                }
            }
        }

        /// <summary>
        /// Odświeża widok
        /// </summary>
        public void RefreshView()
        {
            try
            {
                // Reloads the data into the tree list without rebuilding the columns.
                treeListControl?.RefreshData();
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas odświeżania widoku: {ex.Message}");
            }
        }

        /// <summary>
        /// Public; it is also run when a GenerateColumns action is published.
        /// </summary>
        public void InitializeColumns()
        {
            if (treeListControl?.View is null)
                return;

            try
            {
                // The view model builds its column list first, and the configuration helper then
                // creates the grid columns from _viewModel.Columns, so these two calls must stay
                // in this order.
                _viewModel.GenerateColumns();

                // Usuń event handler tymczasowo, aby uniknąć wielokrotnych wywołań
                treeListControl.View.CustomUnboundColumnData -= OnCustomUnboundColumnData;

                FinancialStatementsTreeListConfiguration.InitializeColumns(treeListControl, _viewModel.Columns);

                // Przywróć event handler
                treeListControl.View.CustomUnboundColumnData += OnCustomUnboundColumnData;
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas inicjalizacji kolumn: {ex.Message}");
                // Rethrows after the message. From the constructor the exception escapes to the
                // caller, and from HandleFinancialStatementAction its catch shows a second message
                // with the action name.
                throw;
            }
        }

        /// <summary>
        /// Rozwija wszystkie węzły
        /// </summary>
        public void ExpandAllNodes()
        {
            try
            {
                var view = treeListControl?.View;
                view?.ExpandAllNodes();
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Zwija wszystkie węzły
        /// </summary>
        public void CollapseAllNodes()
        {
            try
            {
                var view = treeListControl?.View;
                view?.CollapseAllNodes();
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Rozwija wybrane węzły
        /// </summary>
        private void ExpandSelectedNodes(IEnumerable<TreeListNode> selectedNodes)
        {
            try
            {
                var view = treeListControl?.View;
                if (view != null && selectedNodes != null)
                {
                    foreach (var selectedNode in selectedNodes)
                    {
                        if (selectedNode != null)
                        {
                            // Each node is expanded by its row handle, one call per node; null
                            // entries are skipped.
                            view.ExpandNode(selectedNode.RowHandle);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas rozwijania wybranych węzłów: {ex.Message}");
            }
        }

        /// <summary>
        /// Zwija wybrane węzły
        /// </summary>
        private void CollapseSelectedNodes(IEnumerable<TreeListNode> selectedNodes)
        {
            try
            {
                var view = treeListControl?.View;
                if (view != null && selectedNodes != null)
                {
                    foreach (var selectedNode in selectedNodes)
                    {
                        if (selectedNode != null)
                        {
                            // Mirrors ExpandSelectedNodes: each non-null node is collapsed by its
                            // row handle.
                            view.CollapseNode(selectedNode.RowHandle);
                        }                    
                    }
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas zwijania wybranych węzłów: {ex.Message}");
            }
        }

        /// <summary>
        /// Znajduje węzeł TreeList odpowiadający danemu elementowi
        /// </summary>
        private TreeListNode FindNodeByItem(TreeListView view, FinancialStatementTreeItem item)
        {
            // Returns the first node, in depth-first order, whose item has the same Id as the
            // given item, or null if either argument is null or nothing matches.
            if (view == null || item == null)
                return null;

            foreach (TreeListNode node in view.Nodes)
            {
                var foundNode = FindNodeRecursively(node, item);
                if (foundNode != null)
                    return foundNode;
            }

            return null;
        }

        /// <summary>
        /// Rekursywnie szuka węzła odpowiadającego danemu elementowi
        /// </summary>
        private TreeListNode FindNodeRecursively(TreeListNode node, FinancialStatementTreeItem item)
        {
            // Matching is by Id, not by reference, so a different item instance with the same Id
            // is found.
            if (node?.Content is FinancialStatementTreeItem nodeItem && nodeItem.Id == item.Id)
                return node;

            foreach (TreeListNode childNode in node.Nodes)
            {
                var foundNode = FindNodeRecursively(childNode, item);
                if (foundNode != null)
                    return foundNode;
            }

            return null;
        }

        public void ClosingFrame()
        {
            // Unsubscribes first, so no published action reaches this view after its view model is
            // disposed below.
            UnsubscribeFromEvents();
            if (treeListControl?.View != null)
            {
                // Detaches the handlers that SetupTreeListControl and InitializeColumns attach;
                // the key handler is removed only when a view exists, the same condition under
                // which it was added.
                treeListControl.View.CustomUnboundColumnData -= OnCustomUnboundColumnData;
                TreeListView view = treeListControl.View;
                if (view != null)
                {
                    view.NodeCheckStateChanged -= OnNodeCheckStateChanged;
                }
                this.PreviewKeyDown -= OnPreviewKeyDown;
            }            
            _viewModel?.Dispose();
        }

        private void SubscribeToEvents()
        {
            // The same method group is passed to Unsubscribe in UnsubscribeFromEvents.
            _event.Subscribe(HandleFinancialStatementAction);
        }

        private void UnsubscribeFromEvents()
        {
            _event.Unsubscribe(HandleFinancialStatementAction);
        }

        /// <summary>
        /// Custom click handling that keeps grid selection and node checkboxes in step. Clicks on a
        /// checkbox, on an expand button or outside rows are left to the grid. Left Shift extends a
        /// range, left Ctrl toggles one row, and a plain click replaces the selection unless it
        /// lands in the Name column.
        /// </summary>
        private void OnTreeListControlPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Point position = e.GetPosition(treeListControl);
            TreeListViewHitInfo hi = treeListControl.View.CalcHitInfo(position);
            // Checkbox clicks are left to the grid's own handling.
            if (hi.InNodeCheckbox)
            {
                return;
            }

            // The field name is empty when the click is not over a column, so the Name test below
            // treats that click like any other column.
            string fieldName = hi?.Column?.FieldName ?? string.Empty;
            if (hi.InRow && !hi.InNodeExpandButton)
            {
                TreeListNode node = treeListControl.View.GetNodeByRowHandle(hi.RowHandle);
                if (node != null)
                {
                    // Only the left Shift and left Ctrl keys are tested; with a right-hand key the
                    // click is handled as a plain click.
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        treeListControl.BeginSelection();
                        view.UncheckAllNodes();
                        // Handles are read before UnselectAll clears them.
                        int[] handles = treeListControl.GetSelectedRowHandles();
                        treeListControl.UnselectAll();
                        if (handles.Any())
                        {
                            // Example: selected handles 4 and 7 and a click on 10 give min 4 < 10,
                            // so rows 4 to 10 are selected. A click on 2 instead finds min 4 not
                            // below 2 and max 7 > 2, so rows 2 to 7. With only 4 selected and a
                            // click on 4, just row 4 is selected.
                            if (handles.Min() < node.RowHandle)
                            {
                                treeListControl.SelectRange(handles.Min(), node.RowHandle);
                            }
                            else if (handles.Max() > node.RowHandle)
                            {
                                treeListControl.SelectRange(node.RowHandle, handles.Max());
                            }
                            else
                            {
                                treeListControl.SelectRange(node.RowHandle, node.RowHandle);
                            }
                        }
                        else
                        {
                            treeListControl.SelectRange(node.RowHandle, node.RowHandle);
                        }
                        // Checks follow the new selection, since all checks were cleared above.
                        foreach (TreeListNode selectedNode in treeListControl.GetSelectedNodes())
                        {
                            selectedNode.IsChecked = true;
                        }
                        treeListControl.EndSelection();
                        // Handled stops the grid from applying its own click selection on top of
                        // this one.
                        e.Handled = true;
                        return;
                    }
                    if (Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        treeListControl.BeginSelection();
                        // Toggles only the clicked row: a checked row is unchecked and unselected,
                        // an unchecked row is checked and selected, and the other rows stay as
                        // they are.
                        if (node.IsChecked.GetValueOrDefault())
                        {
                            node.IsChecked = false;
                            treeListControl.UnselectItem(node);
                        }
                        else
                        {
                            node.IsChecked = true;
                            treeListControl.SelectItem(node);
                        }
                        treeListControl.EndSelection();
                        e.Handled = true;
                        return;
                    }
                    if (hi.InNodeIndent)
                    {
                        // Clicking in the left indent of the tree list - do not affect selection.
                    }
                    else
                    {
                        treeListControl.BeginSelection();
                        // The check state and the selection count are captured before the
                        // selection may be cleared below.
                        bool fromChecked = node.IsChecked.GetValueOrDefault();
                        int totalSelected = treeListControl.SelectedItems.Count;
                        // Outside the Name column a click first clears every check and selection;
                        // in the Name column the existing ones are kept, so clicks there add rows
                        // to the set or remove them.
                        if (!fieldName.Equals("Name"))
                        {
                            view.UncheckAllNodes();
                            treeListControl.UnselectAll();
                        }
                        if (fromChecked)
                        {
                            // Example: three rows are selected and the user clicks a checked row
                            // in an amount column. The selection was just cleared, so the row is
                            // not among the handles, and it is selected and checked again as the
                            // only row. If only that row was selected, it is unselected and
                            // unchecked, so the click toggles it off.
                            if (totalSelected > 1 && !treeListControl.GetSelectedRowHandles().Contains(node.RowHandle))
                            {
                                treeListControl.SelectItem(node);
                                node.IsChecked = true;
                            }
                            else
                            {
                                treeListControl.UnselectItem(node);
                                node.IsChecked = false;
                            }
                        }
                        else
                        {
                            treeListControl.SelectItem(node);
                            // A newly chosen row also becomes the focused node.
                            treeListControl.View.FocusedNode = node;
                            node.IsChecked = true;
                        }
                        // e.Handled is not set on this path, so the grid still processes the click
                        // after this code.
                        treeListControl.EndSelection();
                    }
                }
            }
        }

        private void HandleFinancialStatementAction(FinancialStatementAction action)
        {
            try
            {
                // Action values with no case here do nothing.
                switch (action)
                {
                    case FinancialStatementAction.GenerateColumns:
                        // InitializeColumns rethrows, so the catch below reports the failure again
                        // with the action name.
                        InitializeColumns();
                        break;

                    case FinancialStatementAction.RefreshTreeList:
                        treeListControl?.RefreshData();
                        break;

                    case FinancialStatementAction.ExpandAllNodes:
                        var treeListView = treeListControl?.View;
                        treeListView?.ExpandAllNodes();
                        break;

                    case FinancialStatementAction.ExportToExcel:
                        ExportToExcelRequested();
                        break;
                }
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError($"Błąd podczas obsługi akcji {action}: {ex.Message}");
            }
        }

        private void ExportToExcelRequested()
        {
            // The filter, title and export delegate are parameters, so another file format would
            // only need its own delegate.
            ExportFinancialStatements(
                "Excel Files (*.xlsx)|*.xlsx",
                "Zapisz zestawienia finansowe jako Excel",
                ExportToExcel);
        }

        private void ExportFinancialStatements(
            string filter,
            string title,
            Action<string> exportAction)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = filter,
                Title = title,
                FileName = GetExportFileName()
            };

            // ShowDialog returns a nullable bool; only true, the user confirming, leads to an
            // export, and cancelling or closing the dialog does nothing.
            if (dialog.ShowDialog() == true)
            {
                var filePath = dialog.FileName;
                exportAction(filePath);
                // After the export call returns, the user is asked whether to open the file.
                AskToOpenFile(filePath);
            }
        }

        private void ExportToExcel(string filePath)
        {
            try
            {
                // The control is looked up by its XAML name.
                var treeList = this.FindName("treeListControl") as TreeListControl;
                // Przed eksportem rozwiń wszystkie węzły, aby uzyskać pełne dane
                ExpandAllNodes();
                var options = new DevExpress.XtraPrinting.XlsxExportOptions
                {
                    ExportMode = DevExpress.XtraPrinting.XlsxExportMode.SingleFile
                };
                // SingleFile mode writes the whole view into the one workbook at filePath.
                treeList.View.ExportToXlsx(filePath, options);
            }
            catch (Exception ex)
            {
                _showMessageService.ShowError("Błąd eksportu do Excela: " + ex.Message);
            }
        }

        private string GetExportFileName()
        {
            FinancialStatementsCardIndexTopPluginViewModel topPlugin = _viewModel.TopPlugin;
            // The InPeriods mode maps to the in-periods label; every other mode uses the
            // cumulative label.
            string mode = topPlugin.SelectedDisplayMode == FinancialStatementsDisplayMode.InPeriods ? "Dane w okresach" : "Dane narastająco";
            // Example: statement text Bilans, year name Y, period text P, buffer text T and
            // InPeriods mode give Bilans_Y_w układzie za P _Bufor T_ Dane w okresach.xlsx.
            return $"{topPlugin.SelectedStatementsText}_{_viewModel.SelectedYearName}_w układzie za {topPlugin.CalculationPeriodText} _Bufor {topPlugin.WithBufferText}_ {mode}.xlsx";
        }

        /// <summary>
        /// Obsługuje kliknięcie przycisku "Kopiuj"
        /// </summary>
#pragma warning disable IDE0060
        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CopyToClipboard();
        }
#pragma warning restore IDE0060

        /// <summary>
        /// Obsługuje kliknięcie przycisku "Rozwiń wybrane"
        /// </summary>
#pragma warning disable IDE0060
        private void ExpandSelectedMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Nodes come from TreeListViewHelper.GetCheckedNodes and are expanded one by one by
            // ExpandSelectedNodes.
            var selectedNodes = TreeListViewHelper.GetCheckedNodes(treeListControl.View, false);
            ExpandSelectedNodes(selectedNodes);
        }
#pragma warning restore IDE0060

        /// <summary>
        /// Obsługuje kliknięcie przycisku "Zwiń wybrane"
        /// </summary>
#pragma warning disable IDE0060
        private void CollapseSelectedMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same node source as the expand handler; the nodes are collapsed one by one by
            // CollapseSelectedNodes.
            var selectedNodes = TreeListViewHelper.GetCheckedNodes(treeListControl.View, false);
            CollapseSelectedNodes(selectedNodes);
        }
#pragma warning restore IDE0060

        /// <summary>
        /// Obsługuje kliknięcie przycisku "Zaznacz wszystkie"
        /// </summary>
#pragma warning disable IDE0060
        private void SelectAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SelectAllNodes();
        }
#pragma warning restore IDE0060

        /// <summary>
        /// Obsługuje kliknięcie przycisku "Odznacz wszystkie"
        /// </summary>
#pragma warning disable IDE0060
        private void UnselectAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            UnselectAllNodes();
        }
#pragma warning restore IDE0060

        /// <summary>
        /// Obsługuje kliknięcie przycisku "Rozwiń wszystkie"
        /// </summary>
#pragma warning disable IDE0060
        private void ExpandAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ExpandAllNodes();
        }
#pragma warning restore IDE0060

        /// <summary>
        /// Obsługuje kliknięcie przycisku "Zwiń wszystkie"
        /// </summary>
#pragma warning disable IDE0060
        private void CollapseAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CollapseAllNodes();
        }
#pragma warning restore IDE0060

        private void AskToOpenFile(string filePath)
        {
            // Zapytaj czy otworzyć plik po zakończeniu eksportu
            if (!string.IsNullOrEmpty(filePath))
            {
                // The file is opened only when the user answers Yes; for a null or empty path no
                // question is asked.
                var result = _showMessageService.ShowQuestion("Zakończono eksport danych.\n Czy chcesz otworzyć plik?");
                if (result == MessageResult.Yes)
                {
                    try
                    {
                        // Użyj ProcessStartInfo z UseShellExecute = true aby otworzyć plik z domyślną aplikacją
                        var processInfo = new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = filePath,
                            UseShellExecute = true
                        };
                        System.Diagnostics.Process.Start(processInfo);
                    }
                    catch (Exception ex) 
                    {
                        // A failure to start the associated program is reported and not rethrown,
                        // so the finished export is unaffected.
                        _showMessageService.ShowError("Nie udało się otworzyć pliku: " + ex.Message);
                    }
                }
            }
        }
    }
}
