/*
 * Opens the parameters window for turnovers on the last analytical level. The behaviour is
 * inherited from AccountsPlanChooserUIService. Like its sibling parameter services, this class
 * differs from them only in the parameters key, the window title and the card-index filter manager
 * it hands to the base.
 */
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
        public AccountingTurnoversLastAnalyticalLevelViewUIService(IFkNavigator fkNavigator, IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
            : base(fkNavigator, "AccountingTurnoversLastAnalyticalLevelParameters", "Parametry obrotów na ostatnim poziomie analityki", filterManager, popupUIService, container)
        {
        }

        /// <summary>
        /// Hands the element to the inherited ShowParameters unchanged.
        /// </summary>
        public void ShowAccountingTurnoversLastAnalyticalLevelParameters(IUniqueElement uniqueElement) => this.ShowParameters(uniqueElement);
    }
}
