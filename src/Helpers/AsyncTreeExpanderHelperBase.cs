/*
 * Shared state for async tree expanders: the DevExpress tree control and view, one lock, a
 * cancellation source, a semaphore that limits parallel expansions, counters, and the single
 * running expander task. Derived classes implement RunExpandQueue. EnsureNodeExpander starts it
 * once, and every caller awaits that same task. PendingOperationsCount reports progress through
 * PropertyChanged, which is raised only when the value changes.
 */
using System.ComponentModel;
using DevExpress.Xpf.Grid;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
	public abstract class AsyncTreeExpanderHelperBase : INotifyPropertyChanged
    {
		const int cachePerWorker = 4;
		private int _pendingOperationsCount;
        public TreeListView _treeListView;
		public TreeListControl _treeListControl;
		public readonly object _expanderLock = new object();
		/// <summary>
		/// Number of semaphore slots, which is the number of expansions allowed at once. The
		/// constructor sets it to 1.
		/// </summary>
		public int throughput;
		/// <summary>
		/// Non-null while an expansion loop is running. IsAnyPendingAction reports exactly this.
		/// </summary>
		public Task expanderTask;
		public int orderIdentifier;
		public int operationIdCounter;
		public CancellationTokenSource MainCancellationToken;
		public Semaphore expanderSemaphore;
        public int workers;
        public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int PendingOperationsCount
        {
            get => _pendingOperationsCount;
            set
            {
                if (_pendingOperationsCount != value)
                {
                    _pendingOperationsCount = value;
                    OnPropertyChanged(nameof(PendingOperationsCount));
                }
            }
        }

        public AsyncTreeExpanderHelperBase(TreeListControl treeListControl)
        {
            _treeListControl = treeListControl;
            _treeListView = treeListControl.View;
            throughput = 1;
            MainCancellationToken = new CancellationTokenSource();
        }

        /// <summary>
        /// Callers share one token until it is cancelled. Only then is the source disposed and
        /// replaced.
        /// </summary>
        public CancellationToken RefreshCancellationToken()
        {
            lock (MainCancellationToken)
            {
                if (MainCancellationToken.IsCancellationRequested || MainCancellationToken.Token.IsCancellationRequested)
                {
                    MainCancellationToken.Dispose();
                    MainCancellationToken = new CancellationTokenSource();
                }

                return MainCancellationToken.Token;
            }
        }

        public bool IsAnyPendingAction()
        {
            lock (_expanderLock)
            {
                return expanderTask != null;
            }
        }

        public abstract Task RunExpandQueue();

        /// <summary>
        /// Blocks the calling thread for up to 60 s. If the token is cancelled once the slot is
        /// taken, the slot is given back. A timeout changes nothing.
        /// </summary>
        protected Task UseSemaphore(CancellationToken token)
        {
            if (expanderSemaphore.WaitOne(60000))
            {
                if (token.IsCancellationRequested)
                {
                    expanderSemaphore.Release(1);
                    return Task.FromResult("Cancelled");
                }
                else
                {
                    workers++;
                    TraceW("Semaphore przydzielony, ilość workerów: " + workers);
                }
            }

            return Task.CompletedTask;
        }

        protected Task ReleaseSemaphore()
        {
            // workers counts successful acquisitions minus releases, and the derived loop runs
            // while it is above zero.
            expanderSemaphore.Release(1);
            workers--;
            TraceW("Semaphore zwolniony, ilość workerów: " + workers);

            return Task.CompletedTask;
        }

        protected async Task EnsureNodeExpander()
        {
            // Checking and starting under the lock makes concurrent callers share one loop. The
            // await happens outside the lock.
            lock (_expanderLock)
            {
                TraceW("Upewniamy się, że node expander działa");

                if (expanderTask == null)
                {
                    expanderTask = Task.Run(() => RunExpandQueue());
                }
            }
            await expanderTask;
        }

        /// <summary>
        /// Both trace methods have empty bodies, so trace calls have no effect.
        /// </summary>
        protected void TraceW(object message)
        {
        }

        protected void NodeTrace(int rowHandle, object message)
        {
        }
	}
}
