/*
 * Backs a quick-filter panel for the declarations card index. Executing ApplyCommand merges the
 * search component's entries into the manager's current filter model, turns that model into a
 * filter string, and publishes it as a FilterAppliedEvent through the event aggregator so
 * listeners can reload.
 */
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Models;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.CardIndexFilters
{
    public class CardIndexQuickFilterFrameViewModel : ViewModelBase
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IDeclarationsCardIndexFilterManager filterModelManager;

        public CardIndexQuickFilterFrameViewModel(IEventAggregator eventAggregator, IDeclarationsCardIndexFilterManager filterModelManager)
        {
            ApplyCommand = new DelegateCommand(Apply);

            this.eventAggregator = eventAggregator;
            this.filterModelManager = filterModelManager;
        }

        public IFilterSearchComponent FilterSearchComponentVm { get; set; }

        public ICommand ApplyCommand { get; set; }

        private void Apply()
        {
            DeclarationsFilterModel actualFilterModel = filterModelManager.ActualFilterModel;
            // The model is passed by ref, so the component may replace the instance, and the
            // string is built from whatever it leaves in actualFilterModel.
            // FilterSearchComponentVm must be assigned before the command runs.
            FilterSearchComponentVm.AddViewModelMappingToFilterModel(ref actualFilterModel);
            var filterString = filterModelManager.CreateFilterString(actualFilterModel);

            this.eventAggregator.GetEvent<PubSubEvent<FilterAppliedEvent<DeclarationsCardIndexDTO>>>().Publish(new FilterAppliedEvent<DeclarationsCardIndexDTO>(filterString));
        }
    }
}
