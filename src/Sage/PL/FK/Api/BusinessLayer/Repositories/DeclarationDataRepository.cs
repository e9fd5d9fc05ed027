/*
 * Returns the stored fields of one declaration by filtering the company data's shared field list
 * on the declaration id.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Pola deklaracji z danych firmy
    /// </summary>
    public class DeclarationDataRepository : IDeclarationDataRepository
    {
        private readonly CompanyData companyData;

        public DeclarationDataRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public IEnumerable<DeclarationDataFieldDTO> ReadDeclarationFields(long declarationId)
        {
            // ToList builds a new list, so an unknown id gives an empty list rather than null.
            return this.companyData.DeclarationFields.Where(f => f.DeclarationId == declarationId).ToList();
        }
    }
}
