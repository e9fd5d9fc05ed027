using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Konta niepodatkowe roku: odczyt z saldami, sprawdzenie, podsumowanie i zapis
    /// </summary>
    public interface INonTaxAccountsSettingsService
    {
        IEnumerable<NonTaxAccountDTO> GetNonTaxAccounts(short yearId, bool includeBuffer, bool includeFinancialResults, bool accumulated, DateTime periodDate, int userId);

        /// <summary>
        /// Ustawienie flag <see cref="NonTaxAccountDTO.ValidationFlag"/> kont
        /// </summary>
        void ValidateNonTaxAccounts(List<NonTaxAccountDTO> accounts);

        NonTaxAccountsSummaryDTO CalculateSummaries(List<NonTaxAccountDTO> accounts);

        void SaveNonTaxAccounts(List<NonTaxAccountDTO> accounts, short yearId);
    }
}
