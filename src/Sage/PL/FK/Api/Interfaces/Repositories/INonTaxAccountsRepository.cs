using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium kont niepodatkowych: ustawienia okna, lista robocza kont (ustawienia wirtualne) i ich salda oraz zapisy
    /// </summary>
    public interface INonTaxAccountsRepository
    {
        NonTaxAccountsParamsViewSettings ReadNonTaxAccountsParamsViewSettings(short yearId, int userId);

        void UpdateNonTaxAccountsParamsViewSettings(NonTaxAccountsParamsViewSettings settings, short yearId, int userId);

        /// <summary>
        /// Zapamiętanie listy roboczej kont roku, dla której <see cref="ReadVirtualAccounts"/> liczy salda
        /// </summary>
        void UpdateAccountsVirtualSettings(NonTaxAccountsSettings settings, short yearId);

        /// <summary>
        /// Konta listy roboczej z nazwami i saldami na koniec okresu (narastająco od początku roku albo za sam okres)
        /// </summary>
        IEnumerable<NonTaxAccountDTO> ReadVirtualAccounts(short yearId, bool includeBuffer, bool includeFinancialResults, bool accumulated, DateTime periodDate, int userId);

        /// <summary>
        /// Zapisy kont podanych w XML (<see cref="NonTaxAccountsSettings"/>) w okresie
        /// </summary>
        IEnumerable<NonTaxAccountsRecordsDTO> ReadAccountsWithRecords(string accounts, short yearId, bool includeBuffer, bool includeFinancialResults, bool accumulated, DateTime periodDate);
    }
}
