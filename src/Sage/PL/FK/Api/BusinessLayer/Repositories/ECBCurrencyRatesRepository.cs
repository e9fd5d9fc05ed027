/*
 * Keeps ECB exchange rates per year, quarter and currency in a list in the company data. Reads and
 * replacements both lock on that list, so a reader sees a quarter's rates either before or after a
 * whole update.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kursy EBC z danych firmy; zapisane kursy zostają w pamięci
    /// </summary>
    public class ECBCurrencyRatesRepository : IECBCurrencyRatesRepository
    {
        private readonly CompanyData companyData;

        public ECBCurrencyRatesRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public IEnumerable<ECBCurrencyRate> ReadExchangeRates(int quarter, int year, IEnumerable<string> currencies)
        {
            lock (this.companyData.ECBCurrencyRates)
            {
                // ToList runs inside the lock, so the caller gets a copy and never enumerates the
                // shared list after the lock is released.
                return this.companyData.ECBCurrencyRates.Where(r => r.Year == year && r.Quarter == quarter && currencies.Contains(r.Currency)).ToList();
            }
        }

        public void UpdateExchangeRates(int quarter, int year, Dictionary<string, double> rates)
        {
            lock (this.companyData.ECBCurrencyRates)
            {
                // Removing before adding keeps a single rate per year, quarter and currency for
                // the keys given; currencies absent from the dictionary keep their stored rate.
                this.companyData.ECBCurrencyRates.RemoveAll(r => r.Year == year && r.Quarter == quarter && rates.ContainsKey(r.Currency));
                this.companyData.ECBCurrencyRates.AddRange(rates.Select(r => new ECBCurrencyRate { Year = year, Quarter = quarter, Currency = r.Key, Rate = r.Value }));
            }
        }
    }
}
