/*
 * Looks up a contractor by id in the company data's contractor list.
 */
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kontrahenci z danych firmy
    /// </summary>
    public class ContractorRepository : IContractorRepository
    {
        private readonly CompanyData companyData;

        public ContractorRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public Contractor ReadContractor(int id)
        {
            // Returns null when no contractor has the id; with duplicate ids the first one in list
            // order is returned.
            return this.companyData.Contractors.FirstOrDefault(c => c.Id == id);
        }
    }
}
