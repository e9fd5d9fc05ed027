using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium obrotów kont
    /// </summary>
    public interface IAccountingTurnoversCardIndexRepository
    {
        /// <summary>
        /// Zapamiętane ustawienia widoku parametrów obrotów, <c>null</c> gdy nie zapisano żadnych
        /// </summary>
        AccountingTurnoverParametersViewSettings ReadAccountingTurnoverParametersViewSettings();

        void UpdateAccountingTurnoverParametersViewSettings(AccountingTurnoverParametersViewSettings settings);
    }
}
