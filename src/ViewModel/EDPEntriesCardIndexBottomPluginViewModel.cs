/*
 * Shows summary totals under the EDP entries card index: net, automatic and document value sums
 * plus a registry count for all rows, and the three sums for the selected rows. Grid selection
 * events recompute the selected sums, filter changes recompute the totals, and update
 * notifications from the constructor's subscription recompute both. Each refresh first writes
 * placeholder text, then reads the repository on a thread-pool task and writes the formatted
 * results back through change-notifying properties. A new refresh cancels the previous one of the
 * same kind through its own CancellationTokenSource, so a slower earlier read cannot overwrite a
 * newer result. Total refreshes do nothing while IgnoreRefreshing is true, which is its default.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    /// <summary>
    /// Bottom-placed card index plugin. SelectionViewModel must be assigned before any refresh
    /// runs, because both refresh methods build their subquery from that grid.
    /// </summary>
    public class EDPEntriesCardIndexBottomPluginViewModel : ViewModelBase, ICardIndexPlugin<EDPEntryCardIndexDTO>
    {
        private readonly IEDPEntriesRepository edpEntryRepository;

        /// <summary>
        /// Don't compute total sum on repository refreshing (non trivial calculation needs to be explicitely launched).
        /// </summary>
        public bool IgnoreRefreshing { get; set; } = true;



        // Potrzebne wartości:
        // - wartość automatyczna (suma)
        // - wartość netto (suma)
        // - wartość bez automatycznych (suma)
        // - ilosc rejestrów
        // + wersje dla obu: wszystkie i zaznaczone

        // Wszystkie

        private string allAutomaticValue;

        /// <summary>
        /// Holds display text rather than a number: either the sum formatted with the "N" format or
        /// the placeholder shown while loading. It stays null until the first total refresh starts.
        /// </summary>
        public string AllAutomaticValue
        {
            get => allAutomaticValue;
            set
            {
                if (value == allAutomaticValue)
                    return;

                allAutomaticValue = value;
                OnPropertyChanged(nameof(AllAutomaticValue));
            }
        }

        private string allNetValue;

        public string AllNetValue
        {
            get => allNetValue;
            set
            {
                if (value == allNetValue)
                    return;

                allNetValue = value;
                OnPropertyChanged(nameof(AllNetValue));
            }
        }

        private string allDocumentValue;

        public string AllDocumentValue
        {
            get => allDocumentValue;
            set
            {
                if (value == allDocumentValue)
                    return;

                allDocumentValue = value;
                OnPropertyChanged(nameof(AllDocumentValue));
            }
        }


        /// <summary>
        /// Starts at the same text the cleared-selection branch writes, so the bar reads zero
        /// before any selection event arrives.
        /// </summary>
        private string selectedDocumentValue = "0,00";

        public string SelectedDocumentValue
        {
            get => selectedDocumentValue;
            set { if (value == selectedDocumentValue)  return; selectedDocumentValue = value; OnPropertyChanged(nameof(SelectedDocumentValue)); }
        }

        private string selectedNetValue = "0,00";

        public string SelectedNetValue
        {
            get => selectedNetValue;
            set { if (value == selectedNetValue)  return; selectedNetValue = value; OnPropertyChanged(nameof(SelectedNetValue)); }
        }

        private string selectedAutomaticValue = "0,00";

        public string SelectedAutomaticValue
        {
            get => selectedAutomaticValue;
            set { if (value == selectedAutomaticValue)  return; selectedAutomaticValue = value; OnPropertyChanged(nameof(SelectedAutomaticValue)); }
        }


        private int allCount;

        public int AllCount
        {
            get => allCount;
            // Unlike the string properties, this raises PropertyChanged on every assignment, even
            // when the count is unchanged.
            set { allCount = value; OnPropertyChanged(nameof(AllCount)); }
        }


        /// <summary>
        /// Read straight from the grid with no backing field, so SelectionStatusChanged has to
        /// raise its change notification by hand.
        /// </summary>
        public int SelectedCount => SelectionViewModel.SelectedRowsCount;



        public Guid Guid { get; } = Guid.NewGuid();

        public decimal SortIndex => throw new NotImplementedException();

        private string activeFilter;

        public string ActiveFilter
        {
            get => activeFilter;
            // Stores the value without raising PropertyChanged, so bindings are not told when it
            // changes.
            set
            {
                if (activeFilter == value)
                    return;
                activeFilter = value;
            }
        }

        public string DragDropTag { get; set; }

        public PluginPlacement Placement => PluginPlacement.Bottom;

        private ICardIndexGrid selectionViewModel;

        public ICardIndexGrid SelectionViewModel
        {
            get => selectionViewModel;
            // Each assignment hooks RowSelectionChanged on the new grid, and that event is what
            // drives the selected-rows summary.
            set { selectionViewModel = value; selectionViewModel.RowSelectionChanged += SelectionStatusChanged; }
        }

        public void CardIndexFilterChanged()
        {
            // Only the totals depend on the filter here, and they are still left untouched while
            // IgnoreRefreshing is true.
            RefreshTotalSummary();
        }

        private void SelectionStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SelectedCount));
            RefreshSelectionSummary();
        }

        /// <summary>
        /// Handler for the update subscription made in the constructor. It refreshes both summaries
        /// because a change to entries can alter the totals and the selected sums alike.
        /// </summary>
        private void EDPEntriesGridChanged(BasUpdateInfoEx arg)
        {
            RefreshTotalSummary();
            RefreshSelectionSummary();
        }

        private CancellationTokenSource refreshSelectionSummaryCancellationToken;
        /// <summary>
        /// Compute summary data for selected rows and refresh the summary bar.
        /// </summary>
        private void RefreshSelectionSummary()
        {
            // Cancelling the previous source marks the earlier task's token, so that task's result
            // is dropped when its read returns. The new token then guards this run.
            refreshSelectionSummaryCancellationToken?.Cancel();
            refreshSelectionSummaryCancellationToken = new CancellationTokenSource();
            var cancellationToken = refreshSelectionSummaryCancellationToken.Token;

            // The subquery is built on the calling thread before the task starts, so the
            // background read uses the selection as it stands at this moment.
            var subquery = selectionViewModel.PrepareSqlSubquery(true, "Id");

            // Clear rapport for no selection state
            if (selectionViewModel.SelectionStatus == SelectionStatus.ClearSelection ||
                selectionViewModel.SelectionStatus == SelectionStatus.NoSelection)
            {
                SelectedNetValue = "0,00";
                SelectedAutomaticValue = "0,00";
                SelectedDocumentValue = "0,00";
            }
            // compute for selected rows
            else
            {
                // Placeholder text stays until the background read finishes. Passing the token to
                // Task.Run also skips the task entirely if a newer refresh cancels it before it
                // starts.
                SelectedNetValue = SelectedAutomaticValue = SelectedDocumentValue = "Wczytywanie...";

                Task.Run(() =>
                {
                    var data = edpEntryRepository.ReadSummaryFor(subquery);
                    
                    // The read itself is not interrupted, only its result: a refresh started
                    // during the read makes this return without writing anything.
                    if (cancellationToken.IsCancellationRequested)
                        return;
                    SelectedNetValue = data.NetValue.ToString("N");
                    SelectedAutomaticValue = data.AutomaticValue.ToString("N");
                    SelectedDocumentValue = data.DocumentValue.ToString("N");
                }, cancellationToken);
            }
        }

        private CancellationTokenSource refreshTotalSummaryCancellationToken;
        /// <summary>
        /// Compute summary data for all rows and refresh the summary bar.
        /// </summary>
        private void RefreshTotalSummary()
        {
            // Returns before any cancellation, so while refreshing is ignored the last totals, or
            // null, stay shown.
            if (IgnoreRefreshing)
                return;

            refreshTotalSummaryCancellationToken?.Cancel();
            refreshTotalSummaryCancellationToken = new CancellationTokenSource();
            var cancellationToken = refreshTotalSummaryCancellationToken.Token;

            var subquery = selectionViewModel.PrepareSqlSubquery(false, "Id");

            AllNetValue = AllDocumentValue = AllAutomaticValue = "Wczytywanie...";

            // The two tasks run independently but share one token. The count and the sums can
            // arrive in either order, and one newer refresh discards both.
            Task.Run(() =>
            {
                var count = edpEntryRepository.ReadRegistriesCountFor(subquery);
                if (cancellationToken.IsCancellationRequested)
                    return;
                AllCount = count;
            }, cancellationToken);

            // As in the selection refresh, a result read after a newer refresh has started is
            // dropped.
            Task.Run(() =>
            {
                var data = edpEntryRepository.ReadSummaryFor(subquery);

                if (cancellationToken.IsCancellationRequested)
                    return;
                AllNetValue = data.NetValue.ToString("N");
                AllDocumentValue = data.DocumentValue.ToString("N");
                AllAutomaticValue = data.AutomaticValue.ToString("N");
            }, cancellationToken);
        }


        public bool SetDefaultValue()
        {
            return false;
        }

        public void SideBarSelected(ICardIndexPlugin other)
        {
        }

        /// <summary>
        /// Explicit implementation that routes the interface's SignalManager to the one inherited
        /// from ViewModelBase, so both views of the object share a single manager.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager { get => base.SignalManager; set => base.SignalManager = value; }

        public EDPEntriesCardIndexBottomPluginViewModel(IEDPEntriesRepository edpEntryRepository,
            Sage.PL.App.Interfaces.BasUpdate.IBasUpdateSubscription basUpdateSubscription)
        {
            this.edpEntryRepository = edpEntryRepository;
            // Registers EDPEntriesGridChanged for update notifications under the "TABEXC" key.
            // Each such notification refreshes both summaries.
            basUpdateSubscription.Subscribe(EDPEntriesGridChanged, "TABEXC");
        }
    }
}
