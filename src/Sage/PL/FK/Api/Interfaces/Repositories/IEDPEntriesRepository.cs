using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Wpisy EDP kartoteki
    /// </summary>
    public interface IEDPEntriesRepository
    {
        /// <summary>
        /// Sumy wpisów wskazanych podzapytaniem kartoteki ("SELECT Id ... WHERE Id IN (...)")
        /// </summary>
        EDPEntriesSummaryDTO ReadSummaryFor(string subquery);

        /// <summary>
        /// Liczba wpisów wskazanych podzapytaniem kartoteki
        /// </summary>
        int ReadRegistriesCountFor(string subquery);

        /// <summary>
        /// Wpisy EDP (funkcja kartoteki wpisów EDP)
        /// </summary>
        List<EDPEntryCardIndexDTO> ReadEntries();

        /// <summary>
        /// Wpis; <c>null</c> gdy brak
        /// </summary>
        EDPEntryCardIndexDTO ReadEntry(int id);
    }
}
