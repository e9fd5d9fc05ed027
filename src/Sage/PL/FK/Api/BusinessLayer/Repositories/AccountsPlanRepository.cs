using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Plan kont z danych firmy
    /// </summary>
    public class AccountsPlanRepository : IAccountsPlanRepository
    {
        private readonly CompanyData companyData;

        public AccountsPlanRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<string> FindAccountsOverDeclaredLevel(List<string> accounts, int level)
        {
            return accounts.Where(account => !string.IsNullOrEmpty(account) && account.Split('-').Length > level).ToList();
        }

        public bool CheckIfAccountExistInSpecificYear(int yearId, string account)
        {
            return this.companyData.ReadAccounts(yearId).Contains(account);
        }
    }
}
