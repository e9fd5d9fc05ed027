using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Zapamiętane ustawienia widoku parametrów obrotów na ostatnim poziomie analityki
    /// </summary>
    public interface IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository
    {
        /// <summary>
        /// Ustawienia, <c>null</c> gdy nie zapisano żadnych
        /// </summary>
        AccountingTurnoversLastAnalyticalLevelParametersViewSettings ReadAccountingTurnoversLastAnalyticalLevelParametersViewSettings();

        void UpdateAccountingTurnoversLastAnalyticalLevelParametersViewSettings(AccountingTurnoversLastAnalyticalLevelParametersViewSettings settings);
    }
}
