using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Limity sprzedaży wysyłkowej z danych firmy
    /// </summary>
    public class EUExportLimitsRepository : IEUExportLimitsRepository
    {
        private readonly CompanyData companyData;

        public EUExportLimitsRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public IList<EUExportLimit> ReadEUExportLimits() => Copy(this.companyData.EUExportLimits);

        public void SaveEUExportLimits(IList<EUExportLimit> limits) => this.companyData.EUExportLimits = Copy(limits);

        /// <summary>
        /// Kopie limitów, tak by zmiany w oknie nie trafiały do danych firmy przed zapisem
        /// </summary>
        private static List<EUExportLimit> Copy(IEnumerable<EUExportLimit> limits) =>
            limits.Select(l => new EUExportLimit { Symbol = l.Symbol, Nazwa = l.Nazwa, Limit = l.Limit }).ToList();
    }
}
