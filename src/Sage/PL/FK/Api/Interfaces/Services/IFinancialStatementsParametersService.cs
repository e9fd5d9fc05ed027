using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Dane do parametrów sprawozdań finansowych
    /// </summary>
    public interface IFinancialStatementsParametersService
    {
        /// <summary>
        /// Układy sprawozdań finansowych firmy
        /// </summary>
        IEnumerable<AccountingArrangementDTO> GetArrangementsForFinancialStatements();
    }
}
