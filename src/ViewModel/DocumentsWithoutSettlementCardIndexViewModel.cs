/*
 * Extends the base card index view model with one settable property that holds the parameters for
 * documents without settlement, and adds no other behaviour.
 */
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class DocumentsWithoutSettlementCardIndexViewModel : CardIndexViewModel
    {
        public DocumentsWithoutSettlementParameters DocumentsWithoutSettlementParameters { get; set; }
    }
}
