/*
 * Keeps one view-settings object in a field: Update replaces it, Read returns that same instance,
 * and Read gives null until the first Update.
 */
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Ustawienia widoku parametrów zapisów na kontach, trzymane w pamięci
    /// </summary>
    public class AccountingRecordsCardIndexSettingsRepository : IAccountingRecordsCardIndexSettingsRepository
    {
        private AccountingRecordParametersViewSettings settings;

        public AccountingRecordParametersViewSettings ReadAccountingRecordParametersViewSettings()
        {
            return this.settings;
        }

        public void UpdateAccountingRecordParametersViewSettings(AccountingRecordParametersViewSettings settings)
        {
            // The last write wins; the reference is stored, not a copy.
            this.settings = settings;
        }
    }
}
