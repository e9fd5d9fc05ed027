/*
 * Reads EDP entries held in the company data: all of them, one by id, or the subset whose ids are
 * decoded from a card-index subquery string, which is then summed or counted. Every read locks the
 * shared entry list and copies the results out before releasing the lock.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Wpisy EDP z danych firmy (zapisywane w pamięci)
    /// </summary>
    public class EDPEntriesRepository : IEDPEntriesRepository
    {
        private readonly CompanyData companyData;

        public EDPEntriesRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public EDPEntriesSummaryDTO ReadSummaryFor(string subquery)
        {
            var entries = this.Read(subquery);
            // NetValue sums all amounts, and AutomaticValue counts a missing automatic amount as
            // zero. DocumentValue sums only entries without an automatic amount. Example: entries
            // (100, automatic 90) and (50, none) give 150, 90 and 50.
            return new EDPEntriesSummaryDTO
            {
                NetValue = entries.Sum(e => e.Amount),
                AutomaticValue = entries.Sum(e => (decimal)(e.AutomaticallyCalculatedAmount ?? 0d)),
                DocumentValue = entries.Where(e => e.AutomaticallyCalculatedAmount == null).Sum(e => e.Amount)
            };
        }

        public int ReadRegistriesCountFor(string subquery)
        {
            return this.Read(subquery).Length;
        }

        public List<EDPEntryCardIndexDTO> ReadEntries()
        {
            lock (this.companyData.EDPEntries)
            {
                return this.companyData.EDPEntries.ToList();
            }
        }

        public EDPEntryCardIndexDTO ReadEntry(int id)
        {
            lock (this.companyData.EDPEntries)
            {
                return this.companyData.EDPEntries.FirstOrDefault(e => e.Id == id);
            }
        }

        private EDPEntryCardIndexDTO[] Read(string subquery)
        {
            // Ids are decoded before the lock is taken, so only the filtering holds it.
            var ids = CardIndexSubquery.ReadIds(subquery);
            lock (this.companyData.EDPEntries)
            {
                // An array is returned so the summary can enumerate it three times without
                // touching the shared list again.
                return this.companyData.EDPEntries.Where(e => ids.Contains(e.Id)).ToArray();
            }
        }
    }
}
