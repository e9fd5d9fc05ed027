using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów obrotów kont
    /// </summary>
    public class AccountingTurnoversViewUIService : AccountsPlanChooserUIService, IAccountingTurnoversViewUIService
    {
        private readonly IAccountingTurnoversCardIndexFilterManager filterManager;
        private readonly IPopupUIService popupUIService;
        private readonly IContainerProvider container;

        public AccountingTurnoversViewUIService(IFkNavigator fkNavigator, IAccountingTurnoversCardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
            : base(fkNavigator, "AccountingTurnoverParameters")
        {
            this.filterManager = filterManager;
            this.popupUIService = popupUIService;
            this.container = container;
        }

        public void ShowAccountingTurnoversParameters(IUniqueElement uniqueElement)
            => this.ShowParameters(uniqueElement, this.filterManager, this.popupUIService, this.container, "Parametry obrotów kont");
    }
}
