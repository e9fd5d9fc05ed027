/*
 * Opens the parameters window for an account's monthly turnovers. The behaviour is inherited from
 * AccountsPlanChooserUIService. This class supplies only its own parameters key, its window title
 * and the monthly-turnovers filter manager.
 */
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów obrotów konta w miesiącach
    /// </summary>
    public class AccountingTurnoversPerMonthViewUIService : AccountsPlanChooserUIService, IAccountingTurnoversPerMonthViewUIService
    {
        /// <summary>
        /// The key string passed here is "AccountingTurnoverPerMonthParameters", which differs in
        /// wording from the class name.
        /// </summary>
        public AccountingTurnoversPerMonthViewUIService(IFkNavigator fkNavigator, IAccountingTurnoversPerMonthCardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
            : base(fkNavigator, "AccountingTurnoverPerMonthParameters", "Parametry obrotów miesięcznych", filterManager, popupUIService, container)
        {
        }

        /// <summary>
        /// Hands the element to the inherited ShowParameters unchanged.
        /// </summary>
        public void ShowAccountingTurnoversParameters(IUniqueElement uniqueElement) => this.ShowParameters(uniqueElement);
    }
}
