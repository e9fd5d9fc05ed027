/*
 * Reloads the declarations card index when the declarations service reports that a declaration is
 * being edited, passing on whether the change was local.
 */
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Business.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Types.Globalization;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class DeclarationsCardIndexViewModel : CardIndexViewModel
    {
        public DeclarationsCardIndexViewModel(IDeclarationsService declarationsService)
        {
            declarationsService.EDeclarationChanged += this.DeclarationsService_EDeclarationChanged;
        }

        private void DeclarationsService_EDeclarationChanged(object sender, DeclarationChangedEventArgs e)
        {
            // Other change types are ignored; only Editing raises OnQueryableDataChanged.
            if (e.ChangeType == Common.Business.Interfaces.Common.DataChangeType.Editing)
                this.OnQueryableDataChanged(e.LocalChange);
        }
    }
}
