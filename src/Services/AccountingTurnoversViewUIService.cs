/*
 * Opens the parameters window for account turnovers. The behaviour is inherited from
 * AccountsPlanChooserUIService. This class passes the base only its parameters key, its window
 * title and the turnovers card-index filter manager.
 */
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
        public AccountingTurnoversViewUIService(IFkNavigator fkNavigator, IAccountingTurnoversCardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
            : base(fkNavigator, "AccountingTurnoverParameters", "Parametry obrotów kont", filterManager, popupUIService, container)
        {
        }

        /// <summary>
        /// Hands the element to the inherited ShowParameters unchanged.
        /// </summary>
        public void ShowAccountingTurnoversParameters(IUniqueElement uniqueElement) => this.ShowParameters(uniqueElement);
    }
}
