/*
 * Expands rows of a DevExpress tree list in the background, level by level, for
 * AccountingTurnoversTreeRow rows that pass a condition supplied by the caller. ExpandNodes
 * filters the given nodes on a thread-pool task. Each accepted node is stored in a dictionary
 * keyed by node id, and a new id also gets a handle in a priority queue. RunExpandQueue moves
 * handles into a small worker cache and expands one node per slot through the view's dispatcher.
 * It retries nodes whose children are still loading and queues the children of expanded nodes with
 * the same condition and identifiers. Removing an id from the dictionary cancels its pending
 * expansion, because handles no longer found there are skipped.
 */
using DevExpress.Data.TreeList;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Dodaje asynchroniczne rozwijanie wierszy w klasie <see cref="TreeListView"/>.
    /// </summary>
    public class AsyncTurnoversTreeExpanderHelper : AsyncTreeExpanderHelperBase, IDisposable
    {
        /// <summary>
        /// Pending expansions keyed by node id. A node is still to be expanded only while its id is
        /// here, and replacing an entry changes the data its queued handle resolves to.
        /// </summary>
        private Dictionary<int, ExpansionData> expanderData;
        /// <summary>
        /// Order in which pending nodes are picked. A handle is added only when an id first enters
        /// expanderData, so an update does not add a second handle.
        /// </summary>
        private PriorityQueue<ExpansionData> expanderHandles;
        /// <summary>
        /// Items taken from expanderHandles and waiting for a slot, plus items put back for a
        /// retry. RunExpandQueue recreates this queue at the start and sets it to null when the run
        /// ends.
        /// </summary>
        private Queue<ExpansionData> workersCache = new Queue<ExpansionData>();
        private const int cachePerWorker = 1;
        /// <summary>
        /// Raised from the finally block of RunExpandQueue however the run ends, with the lock
        /// still held while handlers run.
        /// </summary>
        public event Action NodesExpansionCompleted;

        public AsyncTurnoversTreeExpanderHelper(TreeListControl _treeListControl)
            : base(_treeListControl)
        {
            expanderData = new Dictionary<int, ExpansionData>();
            expanderHandles = new PriorityQueue<ExpansionData>(true, true);
        }


        /// <summary>
        /// Zwraca id rozwijanej operacji. Zapisuje task oraz dodaje node'y do kolejki rozwijania.
        /// </summary>
        public int ExpandNodes(
            ExpandConditionAction conditionHandler, 
            CancellationToken cancellationToken, 
            Action onTaskCompleteOrCancelled,
            params TreeListNode[] nodes)
        {
            // The operation id is advanced under the lock and reset to 0 when it reaches
            // int.MaxValue, so returned ids stay in 0 to int.MaxValue - 1.
            lock (_expanderLock)
            {
                operationIdCounter++;
                if (int.MaxValue == operationIdCounter)
                {
                    operationIdCounter = 0;
                }

                var token = RefreshCancellationToken();

                // Nodes are queued on a thread-pool task, so the id is returned before any node is
                // in the queue. If the token is already cancelled when the task is scheduled, the
                // body does not run and the callback is not invoked.
                Task.Run(async () =>
                {
                    try
                    {
                        // Cancellation or any other exception while queuing is swallowed. The
                        // finally block still starts the expander and invokes the callback.
                        try
                        {
                            Array.ForEach(nodes, node =>
                            {
                                // Each top-level node takes the next order identifier. The counter
                                // wraps to 0 once it reaches int.MaxValue - 1.
                                TryAddNode(node, conditionHandler, operationIdCounter, orderIdentifier++, token);
                                if (int.MaxValue - 1 == orderIdentifier) orderIdentifier = 0;
                            });

                            token.ThrowIfCancellationRequested();
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        await EnsureNodeExpander();
                        onTaskCompleteOrCancelled?.Invoke();
                    }
                }, token);
            }
            return operationIdCounter;
        }

        /// <summary>
        /// Runs on the thread pool and does nothing when no action is pending. Otherwise it cancels
        /// the main token, which stops RunExpandQueue at its next check or wait, and empties both
        /// collections. Exceptions are swallowed, so the returned task completes normally.
        /// </summary>
        public Task DisbandAllExpansions()
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_expanderLock)
                    {
                        if (!IsAnyPendingAction()) return;
                        MainCancellationToken.Cancel();
                        expanderData.Clear();
                        expanderHandles.Clear();
                    }
                }
                catch
                {

                }
            });
        }

        /// <summary>
        /// Overload for a single row.
        /// </summary>
        public void DisbandExpansionForTreeRow(AccountingTurnoversTreeRow item)
            => DisbandExpansionForTreeRow(new[] { item });

        public void DisbandExpansionForTreeRow(params AccountingTurnoversTreeRow[] items)
        {
            lock (_expanderLock)
            {
                if (!IsAnyPendingAction()) return;

                foreach (var model in items)
                {
                    // The row is located through its data object: FindRow gives the row handle,
                    // and the handle gives the node whose id is removed.
                    var handle = _treeListControl.FindRow(model);
                    var node = _treeListView.GetNodeByRowHandle(handle);
                    RemoveFromQueue(node.Id);
                }
            }
        }

        /// <summary>
        /// Same as the row overload, but takes nodes directly.
        /// </summary>
        public void DisbandExpansion(params TreeListNode[] nodes)
        {
            lock (_expanderLock)
            {
                if (!IsAnyPendingAction()) return;

                foreach (var node in nodes)
                {
                    RemoveFromQueue(node.Id);
                }
            }
        }

        /// <summary>
        /// Only the dictionary entry is removed. The node's handle stays in expanderHandles and is
        /// dropped when dequeued. The lock is reentrant, so callers that already hold it can call
        /// this.
        /// </summary>
        private void RemoveFromQueue(int nodeId)
        {
            lock (_expanderLock)
            {
                expanderData.Remove(nodeId);
            }
        }

        private void AddOrUpdateQueue(ExpansionData data)
        {
            lock (_expanderLock)
            {
                // For an existing id the data is replaced but no handle is added, so the node
                // keeps its first queue position while its condition and identifiers come from the
                // latest call.
                if (expanderData.ContainsKey(data.Node.Id))
                {
                    NodeTrace(data.Node.Id, "Modyfikujemy obecne Id.");
                    expanderData[data.Node.Id] = data;
                }
                else
                {
                    NodeTrace(data.Node.Id, "Dodajemy nowe Id.");
                    expanderData.Add(data.Node.Id, data);
                    expanderHandles.Add(data);
                }
            }
        }

        
        private void TryAddNode(
            TreeListNode node, 
            ExpandConditionAction condition,
            int operationId,
            int orderIdentifier,
            CancellationToken token)
        {
            // Throws OperationCanceledException on a cancelled token. Nodes whose content is not
            // AccountingTurnoversTreeRow, last-level rows and rows the condition rejects are
            // ignored.
            token.ThrowIfCancellationRequested();
            if (node.Content is AccountingTurnoversTreeRow item)
            {
                if (item.LastLevel) return;

                if (!condition(item, node)) return;

                AddOrUpdateQueue(new ExpansionData(node, condition, operationId, orderIdentifier));
            }
        }

        public override async Task RunExpandQueue()
        {
            try
            {
                TraceW($"Odpalamy kolejkę.");
                var capacity = throughput;
                lock (_expanderLock)
                {
                    // Each run gets a new semaphore with throughput free slots.
                    expanderSemaphore = new Semaphore(throughput, throughput);
                    workersCache = new Queue<ExpansionData>(capacity);
                    workers = 0;
                }
                do
                {
                    if (MainCancellationToken.IsCancellationRequested) return;

                    // Every iteration waits at least 200 ms and for a semaphore slot. On
                    // cancellation WaitAll throws, and the outer catch ends the run.
                    Task.WaitAll(Task.Delay(200, MainCancellationToken.Token), UseSemaphore(MainCancellationToken.Token));

                    ExpansionData itemToProcess = null;
                    lock (_expanderLock)
                    {
                        // Tops the cache up toward capacity while the handle count shrinks. For
                        // example, with capacity 4, one cached item and 10 handles, three handles
                        // are dequeued.
                        for (int i = workersCache.Count; i < capacity && i < expanderHandles.Count; ++i)
                        {
                            var handleItem = expanderHandles.Dequeue();

                            // Negative ids are matched by the data instance rather than by key.
                            // Handles whose data has left the dictionary are dropped.
                            if (handleItem.Node.Id < 0)
                            {
                                if (expanderData.ContainsValue(handleItem))
                                {
                                    var item = expanderData.First(x => x.Value == handleItem);
                                    if (!item.Equals(default(KeyValuePair<int, ExpansionData>)))
                                    {
                                        workersCache.Enqueue(item.Value);
                                    }
                                }
                            }
                            else if (expanderData.ContainsKey(handleItem.Node.Id))
                            {
                                // The dictionary's current data is used rather than the handle's,
                                // so the latest update wins.
                                workersCache.Enqueue(expanderData[handleItem.Node.Id]);
                            }
                        }
                        PendingOperationsCount = expanderHandles.Count + workersCache.Count;
                        if (workersCache.Count > 0)
                        {
                            // One item per iteration keeps the slot taken above until
                            // ExpandOperation releases it. With nothing to process, the slot is
                            // released at once.
                            itemToProcess = workersCache.Dequeue();
                        }
                    }

                    if (itemToProcess != null)
                    {
                        await ExpandOperation(itemToProcess);
                    }
                    else
                    {
                        await ReleaseSemaphore();
                    }
                }
                while (workers > 0 || workersCache.Count > 0 || expanderData.Count > 0);
                
            }
            catch
            {
                // Any exception, including cancellation, ends the run without rethrowing. The
                // finally block still cleans up.
                return;
            }
            finally
            {
                lock (_expanderLock)
                {
                    TraceW($"Zamykamy semaphore i task");
                    // Cleanup resets the shared state: the semaphore is closed, the task reference
                    // and pending count are cleared, the event is raised and the cache is dropped.
                    expanderSemaphore?.Close();
                    expanderTask = null;
                    PendingOperationsCount = 0;
                    NodesExpansionCompleted?.Invoke();
                    workersCache?.Clear();
                    workersCache = null;
                }
            }
        }


        private async Task ExpandOperation(ExpansionData data)
        {
            NodeTrace(data.Node.Id, "Rozpoczynamy operacje rozwijania.");
            // A false result puts the data back in the cache for another attempt. A true result
            // removes its id from expanderData. In both cases the semaphore slot is released
            // afterwards.
            await Expand(data)
                .ContinueWith(async (task) =>
                {
                    lock (_expanderLock)
                    {
                        if (task.Result == false)
                        {
                            workersCache.Enqueue(data);
                            NodeTrace(data.Node.Id, "Ponowne wrzucanie Id do cache'a workerów.");
                        }
                        else
                        {
                            expanderData.Remove(data.Node.Id);
                            NodeTrace(data.Node.Id, $"Zakończenie pracy z id.");
                        }
                    }

                    await ReleaseSemaphore();
                });
        }

        private async Task<bool> Expand(ExpansionData data)
        {
            // Returns true when the node needs no more work and false when it must be retried
            // later from the cache.
            bool handled = false;
            try
            {
                var treeRow = data.Node.Content as AccountingTurnoversTreeRow;

                NodeTrace(data.Node.Id, $"Próba rozwinięcia. Jego numer konta {treeRow.Account}");

                // Rows that became last-level, that fail the condition now, or a cancelled run
                // finish without expanding.
                if (treeRow.LastLevel || !data.Condition(treeRow, data.Node) || MainCancellationToken.IsCancellationRequested)
                {
                    handled = true;
                    return true;
                }

                TreeListNode currentNode = null;
                // The stored node is replaced by the node the view currently holds for the same
                // content. The lookup runs on the UI thread at Background priority. If the view
                // has no such node, the item is finished.
                await _treeListControl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    currentNode = _treeListControl.View.GetNodeByContent(data.Node.Content);
                }), DispatcherPriority.Background);

                if (currentNode == null)
                {
                    handled = true;
                    return true;
                }
                data.Node = currentNode;

                // ExpandNode is issued on the view's dispatcher only when the row is neither
                // expanded nor loading.
                if (!treeRow.IsExpanded && !treeRow.IsLoading)
                {
                    await _treeListView.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        NodeTrace(data.Node.Id, $"Rozwijamy Node. Jego numer konta: {treeRow.Account}");
                        _treeListView.ExpandNode(data.Node.RowHandle);
                    }), DispatcherPriority.Background);
                    
                }

                // Children are still loading asynchronously, so false is returned and the node is
                // retried on a later pass.
                if (!treeRow.IsExpanded && treeRow.IsLoading)
                {
                    NodeTrace(data.Node.Id, $"Jeszcze nie ma dzieci, trwa doczytywanie asynchroniczne. Numer konta: {treeRow.Account}");
                    handled = false;
                }

                if (treeRow.IsExpanded && data.Node.Nodes.Count == 0 && !treeRow.IsLoading)
                {
                    NodeTrace(data.Node.Id, $"Nie ma dzieci, ale jest rozwinięty. Numer konta: {treeRow.Account}");
                    handled = true;
                }

                // Children already present are queued, and this overrides the earlier flags so the
                // node is finished.
                if (data.Node.Nodes.Count > 0)
                {
                    await AddChildrensToQueue(data);
                    handled = true;
                }

                return handled;
            }
            catch (Exception ex)
            {
                // The error is traced and the item is treated as finished, so a failing node is
                // not retried.
                NodeTrace(data.Node.Id, ex);
                handled = true;
                return handled;
            }
            finally
            {
                NodeTrace(data.Node.Id, $"Kończymy próbę rozwijania z wynikiem: {handled}");
            }
        }

        private Task AddChildrensToQueue(ExpansionData origin)
        {
            // Throws when the run is cancelled. Expand catches this and reports the node as
            // finished.
            MainCancellationToken.Token.ThrowIfCancellationRequested();
            var childNode = origin.Node.Nodes.FirstOrDefault();
            NodeTrace(origin.Node.Id, $"Załadowano childy: {origin.Node.Nodes.Count}. Pierwszy z nich id: {childNode.RowHandle}");
            if (childNode == null) return Task.CompletedTask;
            
            lock (_expanderLock)
            {
                // Children inherit the parent's condition, operation id and order identifier.
                // AddOrUpdateQueue reenters the lock already held here.
                origin.Node.Nodes.ForEach(node =>
                {
                    TryAddNode(node, origin.Condition, origin.OperationId, origin.OrderIdentifier, MainCancellationToken.Token);
                });
            }
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Cancels first so running loops stop, then empties the collections and disposes the
            // semaphore.
            MainCancellationToken?.Cancel();
            expanderData?.Clear();
            expanderHandles?.Clear();
            if (expanderSemaphore != null)
            {
                expanderSemaphore.Dispose();
                expanderSemaphore = null;
            }
            if (expanderTask != null)
            {
                // The task is disposed only when completed, because Task.Dispose throws for a task
                // that has not finished.
                if (expanderTask.IsCompleted) expanderTask.Dispose();
                expanderTask = null;
            }
            MainCancellationToken?.Dispose();
        }
    }
}
