/*
 * Holds one parameters-view settings instance in memory for the last-analytical-level turnover
 * window; Read returns whatever Update last stored, or null if Update was never called.
 */
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Ustawienia widoku parametrów obrotów na ostatnim poziomie analityki, trzymane w pamięci
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository : IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository
    {
        private AccountingTurnoversLastAnalyticalLevelParametersViewSettings settings;

        public AccountingTurnoversLastAnalyticalLevelParametersViewSettings ReadAccountingTurnoversLastAnalyticalLevelParametersViewSettings()
        {
            return this.settings;
        }

        public void UpdateAccountingTurnoversLastAnalyticalLevelParametersViewSettings(AccountingTurnoversLastAnalyticalLevelParametersViewSettings settings)
        {
            // Stores the reference itself, so later changes the caller makes to that object show
            // up in Read.
            this.settings = settings;
        }
    }
}
