/*
 * Lists the company data's accounting arrangements as new DTOs carrying only name and type.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Układy sprawozdań finansowych z danych firmy
    /// </summary>
    public class FinancialStatementsParametersService : IFinancialStatementsParametersService
    {
        private readonly CompanyData companyData;

        public FinancialStatementsParametersService(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public IEnumerable<AccountingArrangementDTO> GetArrangementsForFinancialStatements()
        {
            // ToList materializes the result now, in stored order with no filtering, so later
            // changes to the arrangement list do not alter it.
            return this.companyData.AccountingArrangements.Select(a => new AccountingArrangementDTO { Name = a.Name, Type = a.Type }).ToList();
        }
    }
}
