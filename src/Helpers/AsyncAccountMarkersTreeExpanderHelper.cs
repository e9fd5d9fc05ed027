/*
 * Queues tree-list nodes for background expansion and expands them one at a time, adding each
 * expanded node's children back to the queue when they pass the caller's condition. ExpandNodes
 * filters nodes through TryAddNode and AddOrUpdateQueue into expanderData (keyed by node Id) and
 * the priority queue expanderHandles, then calls EnsureNodeExpander so that one RunExpandQueue
 * loop runs. Each pass of that loop moves entries into workersCache and hands one of them to
 * ExpandOperation under the semaphore. ExpandOperation puts the entry back in the cache while
 * children are still loading, or removes it from expanderData once it is handled. The Stop methods
 * remove pending entries, and StopAllExpansions cancels the shared token.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.Interfaces.Helpers.VirtualTreeList;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Enums;
using Sage.PL.FK.Api.ViewLayer.Helpers.Infrastructure;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
	public class AsyncAccountMarkersTreeExpanderHelper : AsyncTreeExpanderHelperBase, IDisposable
	{
		/// <summary>
		/// Cache dla jednego workera
		/// </summary>
		private const int cachePerWorker = 1;

		/// <summary>
		/// Pending expansions keyed by TreeListNode.Id. The run loop keeps going while this has
		/// entries, and queue entries whose Id is no longer here are skipped.
		/// </summary>
		private Dictionary<int, ExpansionData> expanderData;

		/// <summary>
		/// Sets the order in which pending entries are taken. RunExpandQueue looks each dequeued
		/// item up again in expanderData, so it only uses entries that are still pending.
		/// </summary>
		private PriorityQueue<ExpansionData> expanderHandles;

		public event Action NodesExpansionCompleted;

		/// <summary>
		/// Holds entries already taken from the priority queue, plus entries that ExpandOperation
		/// puts back while their children are still loading. RunExpandQueue recreates it with
		/// capacity throughput and sets it to null when the loop ends.
		/// </summary>
		private Queue<ExpansionData> workersCache = new Queue<ExpansionData>();

		public AsyncAccountMarkersTreeExpanderHelper(TreeListControl treeListControl) : base(treeListControl)
		{
			expanderData = new Dictionary<int, ExpansionData>();
			expanderHandles = new PriorityQueue<ExpansionData>(true, true);
		}

		/// <summary>
		/// Dodaje nody do kolejki do rozwijania.
		/// </summary>
		/// <param name="nodes">Node'y, które chcemy rozwinąć/one też są w kolejce by rozwinąć ich dzieci jeżeli spełniają conditionHandler.</param>
		/// <param name="conditionHandler">Warunek tego czy chcemy rozwinąć.</param>
		/// <returns></returns>
		public int ExpandNodes(
			AccountsMarkersExpandNodesConditionDelegate conditionHandler,
			CancellationToken cancellationToken,
			Action onTaskCompleteOrCancelled,
			params TreeListNode[] nodes)
		{
			lock (_expanderLock)
			{
				// Each call gets a new operation id, which wraps to 0 at int.MaxValue. The
				// returned value identifies this call.
				operationIdCounter++; if (operationIdCounter == int.MaxValue) operationIdCounter = 0;
				// Replaces the source if it was cancelled, so a call made after StopAllExpansions
				// still gets a live token.
				var token = RefreshCancellationToken();

				// Queuing runs on the thread pool, so the caller gets the operation id back at
				// once.
				Task.Run(async () =>
				{
					try
					{
						nodes.ForEach(node =>
						{
							// orderIdentifier grows across all calls and wraps to 0 at
							// int.MaxValue - 1. AddChildrensToQueue gives children their parent's
							// value.
							TryAddNode(node, conditionHandler, operationIdCounter, orderIdentifier++, token);
							if (orderIdentifier == int.MaxValue - 1) orderIdentifier = 0;
						});
						// A cancelled token ends the task as cancelled, but the finally block
						// still runs. So onTaskCompleteOrCancelled is invoked on both paths.
						token.ThrowIfCancellationRequested();
					}
					finally
					{
						// EnsureNodeExpander awaits the whole expansion loop, so the callback
						// fires only after the queue drains or stops, not when queuing is done.
						await EnsureNodeExpander();
						onTaskCompleteOrCancelled?.Invoke();
					}
				}, token);
			}

			return operationIdCounter;
		}

		/// <summary>
		/// Does nothing when no loop is running. Otherwise it cancels the shared source and empties
		/// both queues, so RunExpandQueue returns at its next cancellation check. Any exception is
		/// swallowed.
		/// </summary>
		public Task StopAllExpansions()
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
				catch { }
			});
		}

		public void StopExpansionForDTO(AccountsMarkersTreeRow item)
		{
			StopExpansionForDTO(new[] { item });
		}

		/// <summary>
		/// Maps each row object to its node through FindRow and GetNodeByRowHandle, then removes it
		/// from expanderData. The stale priority-queue item for a non-negative Id is skipped later,
		/// when its lookup by Id fails.
		/// </summary>
		public void StopExpansionForDTO(params AccountsMarkersTreeRow[] items)
		{
			lock (_expanderLock)
			{
				if (!IsAnyPendingAction()) return;
				items.ForEach(item =>
				{
					var rowHandle = _treeListControl.FindRow(item);
					var node = _treeListView.GetNodeByRowHandle(rowHandle);
					RemoveFromQueue(node.Id);
				});
			}
		}

		public void StopExpansion(params TreeListNode[] nodes)
		{
			lock (_expanderLock)
			{
				if (!IsAnyPendingAction()) return;
				nodes.ForEach(node => RemoveFromQueue(node.Id));
			}
		}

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
				// A known Id gets its data replaced (new condition and operation id) without a new
				// priority entry, so it keeps its place in the order. Negative Ids never take this
				// branch.
				if (expanderData.ContainsKey(data.Node.Id) && data.Node.Id >= 0)
				{
					NodeTrace(data.Node.Id, "Modyfikujemy obecne Id.");
					expanderData[data.Node.Id] = data;
				}
				else
				{
					// Otherwise the node is added only if no pending entry holds the same Content
					// object (reference comparison). A second node showing the same row is
					// silently dropped.
					var check = expanderData.FirstOrDefault(x => x.Value.Node.Content == data.Node.Content);
					// FirstOrDefault returns a pair with Key 0 and a null Value when nothing
					// matches, and a real entry never equals that pair.
					if (check.Equals(default(KeyValuePair<int, ExpansionData>)))
					{
						NodeTrace(data.Node.Id, "Dodajemy nowe Id.");
						expanderData.Add(data.Node.Id, data);
						expanderHandles.Add(data);
					}
				}
			}
		}

		/// <summary>
		/// Only AccountsMarkersTreeRow content that is not LastLevel and passes the condition is
		/// queued. Anything else is skipped without notice, and a cancelled token throws.
		/// </summary>
		private void TryAddNode(TreeListNode node, AccountsMarkersExpandNodesConditionDelegate condition, int operationId, int orderIdentifier, CancellationToken token)
		{
			token.ThrowIfCancellationRequested();

			if (node.Content is AccountsMarkersTreeRow dto)
			{
				if (dto.LastLevel || !condition(dto, node))
					return;

				AddOrUpdateQueue(new ExpansionData(node, condition, operationId, orderIdentifier));
			}
		}

		public override async Task RunExpandQueue()
		{
			try
			{
				TraceW("Odpalamy kolejkę.");
				var capacity = throughput;

				lock (_expanderLock)
				{
					// Each run starts with throughput semaphore slots (1 from the base
					// constructor) and zero workers.
					expanderSemaphore = new Semaphore(throughput, throughput);
					workersCache = new Queue<ExpansionData>(capacity);
					workers = 0;
				}

				do
				{
					if (MainCancellationToken.IsCancellationRequested)
						return;

					// Each pass lasts at least 200 ms and waits for a semaphore slot. UseSemaphore
					// blocks for up to 60 s.
					Task.WaitAll(Task.Delay(200, MainCancellationToken.Token), UseSemaphore(MainCancellationToken.Token));

					ExpansionData data = null;
					lock (_expanderLock)
					{
						// Tops the cache up to capacity. With capacity 1: an empty cache takes one
						// handle, while a cache that already holds a re-queued entry (i starts at
						// 1) takes none.
						for (int i = workersCache.Count; i < capacity && i < expanderHandles.Count; i++)
						{
							var handleItem = expanderHandles.Dequeue();

							//Przy wstawianiu do PriorityQueue wkładamy tylko jeden element z grupującej kontrolki.
							//Teraz te pozostałe kontrolki grupujące (z tym samym kontem) będą musiały poczekać na swoją kolej.	
							if (handleItem.Node.Id < 0)
							{
								// For a negative-Id node, its own entry is used if it is still
								// pending. Otherwise the first pending entry with the same Account
								// takes its turn.
								var nodeConts = expanderData.Select(x => (AccountsMarkersTreeRow)x.Value.Node.Content).ToList();
								var handleItemNode = handleItem.Node;

								if (expanderData.ContainsValue(handleItem))
								{
									var firstExpanderData = expanderData.First(x => x.Value == handleItem);
									if (!firstExpanderData.Equals(default(KeyValuePair<int, ExpansionData>)))
										workersCache.Enqueue(firstExpanderData.Value);
								} else if (nodeConts.Any(x => x.Account == ((AccountsMarkersTreeRow)handleItemNode.Content).Account))
								{
									var firstNonCollectiveExpanderData = expanderData.FirstOrDefault(x => ((AccountsMarkersTreeRow)x.Value.Node.Content).Account == ((AccountsMarkersTreeRow)handleItemNode.Content).Account);
									if (!firstNonCollectiveExpanderData.Equals(default(KeyValuePair<int, ExpansionData>)))
										workersCache.Enqueue(firstNonCollectiveExpanderData.Value);
								}
							} else
							{
								// A regular node is used only if it is still pending, meaning no
								// Stop call removed it.
								if (expanderData.ContainsKey(handleItem.Node.Id))
									workersCache.Enqueue(expanderData[handleItem.Node.Id]);
							}
						}

						PendingOperationsCount = expanderHandles.Count + workersCache.Count;

						if (workersCache.Count > 0)
							data = workersCache.Dequeue();
					}

					// With no data to process, the slot taken at the top of the pass is released
					// at once.
					if (data != null)
						await ExpandOperation(data);
					else
						await ReleaseSemaphore();

				} while (workers > 0 || (workersCache.Count > 0 || expanderData.Count > 0));
			}
			finally
			{
				// Runs on completion, cancellation or exception. Clearing expanderTask lets the
				// next EnsureNodeExpander start a new loop.
				lock (_expanderLock)
				{
					TraceW("Zamykamy semaphore i task");
					expanderSemaphore?.Close();
					expanderTask = null;
					PendingOperationsCount = 0;
					NodesExpansionCompleted?.Invoke();
					workersCache?.Clear();
					workersCache = null;
				}
			}
		}

		/// <summary>
		/// Rozwija nod i dodaje jego dzieci jako operację do kolejki, która czeka na wątek. 
		/// </summary>
		private async Task ExpandOperation(ExpansionData data)
		{
			NodeTrace(data.Node.Id, "Rozpoczynamy operacje rozwijania.");

			// A false result means the children are still loading, so the entry goes back into the
			// cache for a later pass. A true result removes it by Id when Id and Content still
			// match, and otherwise by Content, since the node may have been looked up again.
			// Either way the slot is released afterwards.
			await Expand(data).ContinueWith(async task =>
			{
				lock (_expanderLock)
				{
					if (!task.Result)
					{
						workersCache.Enqueue(data);
						NodeTrace(data.Node.Id, "Ponowne wrzucanie Id do cache'a workerów.");
					}
					else
					{
						if (expanderData.Any(x => x.Key == data.Node.Id && x.Value.Node.Content == data.Node.Content))
						{
							expanderData.Remove(data.Node.Id);
						}
						else
						{
							var pair = expanderData.FirstOrDefault(x => x.Value.Node.Content == data.Node.Content);
							expanderData.Remove(pair.Key);
						}
						NodeTrace(data.Node.Id, "Zakończenie pracy z id.");
					}
				}

				await ReleaseSemaphore();
			}, TaskContinuationOptions.None);
		}

		/// <summary>
		/// Returns true when the node is finished (skipped, expanded with children queued, or
		/// failed) and false when it should be retried.
		/// </summary>
		private async Task<bool> Expand(ExpansionData data)
		{
			bool handled = false;
			try
			{
				var dto = data.Node.Content as AccountsMarkersTreeRow;

				NodeTrace(data.Node.Id, "Próba rozwinięcia. Jego numer konta " + dto.Account);

				// Content that is not an AccountsMarkersTreeRow leaves dto null. The trace call
				// above then throws, and the catch block reports the node as handled.
				if (dto.LastLevel || !data.Condition(dto, data.Node) || MainCancellationToken.IsCancellationRequested || dto.CantExpand)
				{
					handled = true;
					return handled;
				}

				// A node that is expanded but has no children is fetched again by content on the
				// UI thread. It is dropped if its row is gone, and otherwise retried with the
				// fresh node.
				if (data.Node.IsExpanded && data.Node.Nodes.Count == 0)
				{
					TreeListNode currentNode = null;
					await _treeListControl.Dispatcher.BeginInvoke(new Action(() =>
					{
						currentNode = _treeListControl.View.GetNodeByContent(data.Node.Content);
					}), DispatcherPriority.Background);

					if (currentNode == null)
					{
						handled = true;
						return handled;
					}
					data.Node = currentNode;
					return false;
				}

				// ExpandNode must run on the dispatcher thread. Awaiting the BeginInvoke operation
				// waits until it has run at Background priority.
				await _treeListView.Dispatcher.BeginInvoke(new Action(() =>
				{
					NodeTrace(data.Node.Id, "Rozwijamy Node. Jego numer konta: " + dto.Account);
					_treeListView.ExpandNode(data.Node.RowHandle);

				}), DispatcherPriority.Background);

				// Trace of a lazily loaded node: on the first attempt it expands with no children
				// yet and returns false. A later attempt takes the refresh branch above. Once
				// children exist, it expands again and queues them.
				if (data.Node.Nodes.Count > 0)
				{
					await AddChildrensToQueue(data);
					handled = true;
				}
				else
				{
					NodeTrace(data.Node.Id, "Jeszcze nie ma dzieci, trwa doczytywanie asynchroniczne. Numer konta: " + dto.Account);
					handled = false;

					await _treeListView.Dispatcher.BeginInvoke(new Action(() =>
					{
						data.Node.IsExpanded = true;
					}), DispatcherPriority.Background);
				}

				return handled;
			}
			catch (Exception ex)
			{
				NodeTrace(data.Node.Id, ex);
				handled = true;
				return handled;
			}
			finally
			{
				NodeTrace(data.Node.Id, string.Format("Kończymy próbę rozwijania z wynikiem: {0}", handled));
			}
		}

		/// <summary>
		/// Children inherit the parent's condition, operation id and order identifier, and each one
		/// passes the same TryAddNode filter.
		/// </summary>
		private Task AddChildrensToQueue(ExpansionData origin)
		{
			MainCancellationToken.Token.ThrowIfCancellationRequested();

			var firstNode = origin.Node.Nodes.FirstOrDefault();
			NodeTrace(origin.Node.Id, string.Format("Załadowano childy: {0}. Pierwszy z nich id: {1}", origin.Node.Nodes.Count, firstNode.RowHandle));

			if (firstNode == null)
				return Task.CompletedTask;

			lock (_expanderLock)
			{
				origin.Node.Nodes.ForEach(node =>
				{
					TryAddNode(node, origin.Condition, origin.OperationId, origin.OrderIdentifier, MainCancellationToken.Token);
				});
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Cancels and empties the queues before disposing the semaphore, the task and finally the
		/// token source.
		/// </summary>
		public void Dispose()
		{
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
				expanderTask.Dispose();
				expanderTask = null;
			}
			MainCancellationToken?.Dispose();
		}
	}
}
