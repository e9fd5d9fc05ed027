using System;
using System.Collections.Generic;
using Sage.PL.Common.Interfaces.CardIndex;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okna kontrahenta
    /// </summary>
    public interface IContractorsUIService
    {
        /// <summary>
        /// Czy pokazywać dawny formularz kontrahenta (ustawienie ShowOldContractorForm)
        /// </summary>
        bool ShouldShowOldContractorForm { get; }

        /// <summary>
        /// Otwiera formularz kontrahenta, gdy użytkownik ma prawo do przeglądania kontrahentów
        /// </summary>
        bool ShowContractorForm(int contractorId, FormState formState, IEnumerable<object> openArgs = null, Dictionary<string, object> namedParams = null);

        /// <summary>
        /// Pokazuje umowy kontrahenta
        /// </summary>
        bool ShowContractorAgreementsView(Guid contractorGuid, string contractorName);

        /// <summary>
        /// Przygotowuje formularz kontrahenta do podglądu
        /// </summary>
        bool PreallocateContractorForm();
    }
}
