/*
 * Card index view model for EDP entries that also carries an optional EDP entry context. The
 * context is dropped whenever the filter changes outside a layout update scope.
 */
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Application;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Providers;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.Users.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class EDPEntriesCardIndexViewModel : CardIndexViewModel, IEDPContextHolder
    {
        private EDPEntryCardIndexDTO eDPContext;

        public EDPEntryCardIndexDTO GetEDPContext()
        {
            // Never returns null: without a stored context it hands back a fresh empty DTO.
            // Callers use HasEDPContext to tell the two cases apart.
            return eDPContext ?? new EDPEntryCardIndexDTO();
        }

        public void SetEDPContext(EDPEntryCardIndexDTO dtoContext)
        {
            this.eDPContext = dtoContext;
        }

        public bool HasEDPContext => !(this.eDPContext is null);


        public override void OnFilterStringChanged(string filterString)
        {
            // During a layout update the filter change is ignored entirely, keeping the selection
            // and context. Otherwise the base handling runs, then the selection is cleared and the
            // context reset.
            if (CardIndexLayoutUpdateScope.IsActive)
                return;

            base.OnFilterStringChanged(filterString);
            SelectionViewModel?.ClearSelection();
            eDPContext = null;
        }

        public bool OpenNewEDPEntry { get; set; }
    }
}
