using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów obrotów konta w miesiącach
    /// </summary>
    public class AccountingTurnoversPerMonthViewUIService : AccountsPlanChooserUIService, IAccountingTurnoversPerMonthViewUIService
    {
        public AccountingTurnoversPerMonthViewUIService(IFkNavigator fkNavigator) : base(fkNavigator, "AccountingTurnoverPerMonthParameters")
        {
        }
    }
}
