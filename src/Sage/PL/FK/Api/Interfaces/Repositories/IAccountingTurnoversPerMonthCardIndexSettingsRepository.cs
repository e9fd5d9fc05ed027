using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Zapamiętane ustawienia widoku parametrów obrotów konta w miesiącach
    /// </summary>
    public interface IAccountingTurnoversPerMonthCardIndexSettingsRepository
    {
        /// <summary>
        /// Ustawienia, <c>null</c> gdy nie zapisano żadnych
        /// </summary>
        AccountingTurnoverPerMonthParametersViewSettings ReadAccountingTurnoverPerMonthParametersViewSettings();

        void UpdateAccountingTurnoverPerMonthParametersViewSettings(AccountingTurnoverPerMonthParametersViewSettings settings);
    }
}
