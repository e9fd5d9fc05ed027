/*
 * Builds the currency list offered for selection: three fixed entries (Id -2, -1 and 0) first,
 * then the company's own currencies with positive ids, ordered by shortcut.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Waluty z danych firmy
    /// </summary>
    public class CurrencyRepository : ICurrencyRepository
    {
        private readonly CompanyData companyData;

        /// <summary>
        /// Pozycje "Wszystkie" (Id -2), "obce" (Id -1) i złote (Id 0), te same przy każdym odczycie
        /// </summary>
        private readonly List<Currency> allAndPln = new List<Currency>
        {
            new Currency { Id = -2, Shortcut = "Wszystkie" },
            new Currency { Id = -1, Shortcut = "\"obce\"" },
            new Currency { Id = 0, Shortcut = "zł" }
        };

        public CurrencyRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<Currency> ReadAllWithAllAndPln()
        {
            // ToList copies the fixed list, so AddRange never grows allAndPln and every call
            // starts again from the three fixed entries.
            var currencies = this.allAndPln.ToList();
            // The Id > 0 filter keeps company currencies off ids -2 to 0, which the fixed entries
            // already use.
            currencies.AddRange(this.companyData.Currencies.Where(c => c.Id > 0).OrderBy(c => c.Shortcut));
            return currencies;
        }
    }
}
