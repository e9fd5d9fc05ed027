/*
 * Keeps the per-month turnover parameters-view settings in one field; Read returns the instance
 * last passed to Update, or null before any Update.
 */
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Ustawienia widoku parametrów obrotów konta w miesiącach, trzymane w pamięci
    /// </summary>
    public class AccountingTurnoversPerMonthCardIndexSettingsRepository : IAccountingTurnoversPerMonthCardIndexSettingsRepository
    {
        private AccountingTurnoverPerMonthParametersViewSettings settings;

        public AccountingTurnoverPerMonthParametersViewSettings ReadAccountingTurnoverPerMonthParametersViewSettings()
        {
            return this.settings;
        }

        public void UpdateAccountingTurnoverPerMonthParametersViewSettings(AccountingTurnoverPerMonthParametersViewSettings settings)
        {
            // Replaces the whole object; passing null clears the stored settings.
            this.settings = settings;
        }
    }
}
