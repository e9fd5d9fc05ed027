/*
 * Keeps the turnover parameters-view settings in one field: Update stores the given reference,
 * Read returns it, and Read gives null before the first Update.
 */
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Obroty kont; ustawienia widoku parametrów trzymane w pamięci
    /// </summary>
    public class AccountingTurnoversCardIndexRepository : IAccountingTurnoversCardIndexRepository
    {
        private AccountingTurnoverParametersViewSettings settings;

        public AccountingTurnoverParametersViewSettings ReadAccountingTurnoverParametersViewSettings()
        {
            return this.settings;
        }

        public void UpdateAccountingTurnoverParametersViewSettings(AccountingTurnoverParametersViewSettings settings)
        {
            // A later call replaces the previous settings outright; nothing is merged.
            this.settings = settings;
        }
    }
}
