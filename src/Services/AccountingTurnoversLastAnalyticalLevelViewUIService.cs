using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów obrotów na ostatnim poziomie analityki
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelViewUIService : AccountsPlanChooserUIService, IAccountingTurnoversLastAnalyticalLevelViewUIService
    {
        public AccountingTurnoversLastAnalyticalLevelViewUIService(IFkNavigator fkNavigator) : base(fkNavigator, "AccountingTurnoversLastAnalyticalLevelParameters")
        {
        }
    }
}
