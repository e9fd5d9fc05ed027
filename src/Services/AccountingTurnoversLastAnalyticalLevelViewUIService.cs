using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów obrotów na ostatnim poziomie analityki
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelViewUIService : AccountsPlanChooserUIService, IAccountingTurnoversLastAnalyticalLevelViewUIService
    {
        private readonly IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager filterManager;
        private readonly IPopupUIService popupUIService;
        private readonly IContainerProvider container;

        public AccountingTurnoversLastAnalyticalLevelViewUIService(IFkNavigator fkNavigator, IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
            : base(fkNavigator, "AccountingTurnoversLastAnalyticalLevelParameters")
        {
            this.filterManager = filterManager;
            this.popupUIService = popupUIService;
            this.container = container;
        }

        public void ShowAccountingTurnoversLastAnalyticalLevelParameters(IUniqueElement uniqueElement)
            => this.ShowParameters(uniqueElement, this.filterManager, this.popupUIService, this.container, "Parametry obrotów na ostatnim poziomie analityki");
    }
}
