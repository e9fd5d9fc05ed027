using System.Collections.Generic;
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

        public IList<EUExportLimit> ReadEUExportLimits() => this.companyData.EUExportLimits;
    }
}
