/*
 * Builds the period caption for the declarations card index from the manager's current filter
 * model.
 */
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.Models;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    public class DeclarationsCardIndexFilterTextService : IDeclarationsCardIndexFilterTextService
    {
        private readonly IDeclarationsCardIndexFilterManager filterModelManager;

        public DeclarationsCardIndexFilterTextService(IDeclarationsCardIndexFilterManager filterModelManager)
        {
            this.filterModelManager = filterModelManager;
        }
        public string GetActualPeriodText()
        {
            DeclarationsFilterModel actualFilterModel = filterModelManager.ActualFilterModel;

            // A custom period filter wins over the other flags and gives "---". So does a model
            // with neither all years nor a year selected. All years without a selection gives
            // "Wszystkie lata". Otherwise the text is the selected PeriodYear as stored.
            if ((!actualFilterModel.PeriodAllYears && !actualFilterModel.PeriodSelected)
			    || actualFilterModel.PeriodCustomFilterApplied)
            {
                return "---";
            }
            
            if(!actualFilterModel.PeriodSelected)
            {
                return "Wszystkie lata";
            }

            return actualFilterModel.PeriodYear;
        }

    }
}
