using System;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Bieżący rok obrachunkowy i data księgowania z danych firmy
    /// </summary>
    public class DateProvider : IDateProvider
    {
        private readonly CompanyData companyData;
        private readonly IPeriodRepository periodRepository;

        public DateProvider(CompanyData companyData, IPeriodRepository periodRepository)
        {
            this.companyData = companyData;
            this.periodRepository = periodRepository;
        }

        public DateTime GetCurrentPostingDate()
        {
            return this.companyData.PostingDate ?? DateTime.Today;
        }

        public string GetCurrentYear()
        {
            return this.periodRepository.ReadFinancialYear(this.GetCurrentYearId())?.Name ?? string.Empty;
        }

        /// <summary>
        /// Rok wskazany w danych firmy, a gdy go nie wskazano, rok w którym leży data księgowania (0 gdy żaden)
        /// </summary>
        public short GetCurrentYearId()
        {
            if (this.companyData.CurrentYearId != 0)
                return this.companyData.CurrentYearId;

            return this.periodRepository.ReadFinancialYearByDate(this.GetCurrentPostingDate())?.Id ?? 0;
        }
    }
}
