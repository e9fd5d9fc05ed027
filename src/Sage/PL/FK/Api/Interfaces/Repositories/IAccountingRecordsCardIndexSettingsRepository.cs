using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Zapamiętane ustawienia widoku parametrów zapisów na kontach
    /// </summary>
    public interface IAccountingRecordsCardIndexSettingsRepository
    {
        /// <summary>
        /// Ustawienia, <c>null</c> gdy nie zapisano żadnych
        /// </summary>
        AccountingRecordParametersViewSettings ReadAccountingRecordParametersViewSettings();

        void UpdateAccountingRecordParametersViewSettings(AccountingRecordParametersViewSettings settings);
    }
}
