using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów obrotów kont
    /// </summary>
    public class AccountingTurnoversViewUIService : AccountsPlanChooserUIService, IAccountingTurnoversViewUIService
    {
        public AccountingTurnoversViewUIService(IFkNavigator fkNavigator) : base(fkNavigator, "AccountingTurnoverParameters")
        {
        }
    }
}
