/*
 * View model for a card-index top plugin. It shows the current period text, opens a quick period
 * filter dialog and merges side-bar filter text with the active period filter. Filter state is
 * read from and written to filterModelManager.ActualFilterModel. A side-bar filter change is sent
 * to one of three builders; each rewrites FilterString and the event's Text, and a
 * FilterAppliedEvent carrying the result is published through the event aggregator. Handlers raise
 * PropertyChanged for ActualPeriodText so bindings read it again from filterTextService.
 */
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class DeclarationsCardIndexTopPluginViewModel : ViewModelBase, ICardIndexPlugin<DeclarationsCardIndexDTO>
    {
        private readonly IDeclarationsCardIndexFilterTextService filterTextService;
        private readonly IDeclarationsCardIndexFilterManager filterModelManager;
        private readonly IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService;
        private readonly IEventAggregator eventAggregator;

        public DeclarationsCardIndexTopPluginViewModel(IDeclarationsFilterDialogUIService declarationsChoosePeriodUIService, IDeclarationsCardIndexFilterTextService filterTextService, IDeclarationsCardIndexFilterManager filterModelManager, IEventAggregator eventAggregator)
        {
            this.declarationsChoosePeriodUIService = declarationsChoosePeriodUIService;
            this.filterTextService = filterTextService;
            this.filterModelManager = filterModelManager;
            this.eventAggregator = eventAggregator;

            this.InitializeCommands();
        }
        public ICommand OpenPeriodDialogCommand { get; set; }

        private void InitializeCommands()
        {
            this.OpenPeriodDialogCommand = new DelegateCommand(this.OpenPeriodDialog);
        }


        /// <summary>
        /// base.SubscribeSignals runs first. Filter-applied events are subscribed at Global scope,
        /// while side-bar selection and side-bar filter-change events are subscribed at Self scope
        /// only.
        /// </summary>
        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();

            this.SignalManager.Subscribe<FilterAppliedEvent<DeclarationsCardIndexDTO>>(this.OnFilterApplied, EventPubSubScope.Global);
            this.SignalManager.Subscribe<SideBarSelectedEvent>(this.OnSideBarSelected, EventPubSubScope.Self);
            this.SignalManager.Subscribe<SideBarFilterChangedEvent>(this.OnSideBarFilterChanged, EventPubSubScope.Self);
        }

        /// <summary>
        /// Switching side bars replaces the history list with an empty one and clears the
        /// custom-period flag before the period text is refreshed.
        /// </summary>
        private void OnSideBarSelected(SideBarSelectedEvent obj)
        {
            this.filterModelManager.ActualFilterModel.HistoryFilters = new List<string>();
            this.filterModelManager.ActualFilterModel.PeriodCustomFilterApplied = false;

            this.OnPropertyChanged(nameof(this.ActualPeriodText));
        }

        private void OnFilterApplied(FilterAppliedEvent<DeclarationsCardIndexDTO> obj)
        {
            this.OnPropertyChanged(nameof(this.ActualPeriodText));
        }

        /// <summary>
        /// An exact repeat of the current FilterString is ignored. The branches are tried in order:
        /// a different filter while no side-bar filter is applied becomes an entry filter; empty
        /// text leaves only the period; text lacking the current period string gets it appended.
        /// Text that already contains the period string falls through unchanged.
        /// </summary>
        private void OnSideBarFilterChanged(SideBarFilterChangedEvent obj)
        {
            if (this.filterModelManager.ActualFilterModel.FilterString == obj.Text) return;

            if(!this.IsSameFilter(obj.Text) && !this.filterModelManager.ActualFilterModel.SideBarFilterApplied)
            {
                this.CreateEntryFilterModel(obj);
                return;
            }

            if (string.IsNullOrEmpty(obj.Text))
            {
                this.CreateOnlyPeriodFilter(obj);
                return;
            }

            // Publishing happens here because CreateFilterStringWithPeriod only builds the string
            // and updates the model.
            if(!string.IsNullOrEmpty(this.filterModelManager.ActualFilterModel.PeriodActualString) && !obj.Text.Contains(this.filterModelManager.ActualFilterModel.PeriodActualString))
            {
                string filterString = this.CreateFilterStringWithPeriod(obj);
                this.eventAggregator.GetEvent<PubSubEvent<FilterAppliedEvent<DeclarationsCardIndexDTO>>>().
                      Publish(new FilterAppliedEvent<DeclarationsCardIndexDTO>(filterString));
                return;
            }
        }
        /// <summary>
        /// Compares after removing all parentheses and spaces, so "(A = 1)" and "A=1" count as the
        /// same. Two nulls are equal; a single null is not.
        /// </summary>
        private bool IsSameFilter(string filter)
        {
            if (filter == null && this.filterModelManager.ActualFilterModel.FilterString == null) return true;

            if (filter == null || this.filterModelManager.ActualFilterModel.FilterString == null) return false;
            
            return this.filterModelManager.ActualFilterModel.FilterString.Replace("(", "").Replace(")", "").Replace(" ", "") == filter.Replace("(", "").Replace(")", "").Replace(" ", "");
        }
        /// <summary>
        /// Adds an "And " prefix to PeriodActualString once, then appends it directly to the text.
        /// Example: text "X = 1 " with period "Period = 3" gives "X = 1 And Period = 3". If the
        /// text already contains "Period", the text alone is kept and PeriodCustomFilterApplied is
        /// set. The event's Text and FilterString both end up with the result.
        /// </summary>
        private string CreateFilterStringWithPeriod(SideBarFilterChangedEvent obj)
        {
            if (!this.filterModelManager.ActualFilterModel.PeriodActualString.StartsWith("And"))
                this.filterModelManager.ActualFilterModel.PeriodActualString = "And " + this.filterModelManager.ActualFilterModel.PeriodActualString;

            this.filterModelManager.ActualFilterModel.FilterString = obj.Text;
            string filterString = obj.Text + this.filterModelManager.ActualFilterModel.PeriodActualString;

            if (this.filterModelManager.ActualFilterModel.FilterString.Contains("Period"))
            {
                filterString = obj.Text;
                this.filterModelManager.ActualFilterModel.PeriodCustomFilterApplied = true;
            }

            obj.Text = filterString;
            this.filterModelManager.ActualFilterModel.FilterString = filterString;

            return filterString;
        }
        private void CreateOnlyPeriodFilter(SideBarFilterChangedEvent obj)
        {
            // When PeriodActualString starts with "And", its first four characters are removed,
            // undoing the prefix added in CreateFilterStringWithPeriod. For example, "And Period =
            // 3" becomes "Period = 3", which is then published alone as the filter.
            if (this.filterModelManager.ActualFilterModel.PeriodActualString.StartsWith("And"))
                this.filterModelManager.ActualFilterModel.PeriodActualString = this.filterModelManager.ActualFilterModel.PeriodActualString.Substring(4, this.filterModelManager.ActualFilterModel.PeriodActualString.Length - 4);

            string filterString = this.filterModelManager.ActualFilterModel.PeriodActualString;

            this.filterModelManager.ActualFilterModel.FilterString = filterString;
            obj.Text = filterString;

            this.eventAggregator.GetEvent<PubSubEvent<FilterAppliedEvent<DeclarationsCardIndexDTO>>>().
                      Publish(new FilterAppliedEvent<DeclarationsCardIndexDTO>(filterString));
        }
        /// <summary>
        /// The raw text is stored in FilterString before CreateSideBarEntryString is called on the
        /// manager. The event carries and publishes that method's result, not the raw text.
        /// </summary>
        private void CreateEntryFilterModel(SideBarFilterChangedEvent obj)
        {
            this.filterModelManager.ActualFilterModel.FilterString = obj.Text;
            string filterString = this.filterModelManager.CreateSideBarEntryString();

            obj.Text = filterString;

            this.eventAggregator.GetEvent<PubSubEvent<FilterAppliedEvent<DeclarationsCardIndexDTO>>>().
                      Publish(new FilterAppliedEvent<DeclarationsCardIndexDTO>(filterString));
        }

        #region ICardIndexPlugin
        /// <summary>
        /// Always returns false; CardIndexFilterChanged below does nothing.
        /// </summary>
        public bool SetDefaultValue()
        {
            return false;
        }

        public void CardIndexFilterChanged()
        {
            ;
        }
        #endregion
        private void OpenPeriodDialog()
        {
            this.declarationsChoosePeriodUIService.ShowCardIndexQuickPeriodFilterDialog();
        }
        #region Properties

        /// <summary>
        /// Not cached: each read asks filterTextService, and the handlers above raise
        /// PropertyChanged for it so bindings read it again.
        /// </summary>
        public string ActualPeriodText => this.filterTextService.GetActualPeriodText();

        public PluginPlacement Placement => PluginPlacement.Top;

        public ICardIndexGrid SelectionViewModel { get; set; }

        /// <summary>
        /// Set once per instance at construction.
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();

        public decimal SortIndex => 0m;

        private string activeFilter;
        public string ActiveFilter { get => this.activeFilter; set => this.activeFilter = value; }

        public string DragDropTag { get; set; }

        #endregion
        #region IDisposable
        /// <summary>
        /// Calls base.Dispose first, then ClearFilterModel on the manager's ActualFilterModel,
        /// regardless of the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.filterModelManager.ActualFilterModel.ClearFilterModel();
        }

        #endregion

        /// <summary>
        /// Ignores the other plugin and only refreshes ActualPeriodText.
        /// </summary>
        public void SideBarSelected(ICardIndexPlugin other)
        {
            this.OnPropertyChanged(nameof(this.ActualPeriodText));
        }

        /// <summary>
        /// Explicit implementation that forwards ICardIndexPlugin.SignalManager to the base class
        /// property, so both names refer to the same manager.
        /// </summary>
        App.Interfaces.Services.EventPubSubManager ICardIndexPlugin.SignalManager
        {
            get => base.SignalManager;
            set => base.SignalManager = value;
        }
    }

}
