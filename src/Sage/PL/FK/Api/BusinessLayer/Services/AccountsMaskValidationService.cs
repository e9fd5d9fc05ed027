using System.Linq;
using System.Text.RegularExpressions;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Maski kont sprawdzane na planie kont z danych firmy
    /// </summary>
    public class AccountsMaskValidationService : IAccountsMaskValidationService
    {
        private readonly CompanyData companyData;

        public AccountsMaskValidationService(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public bool CheckIfMaskTargetsAnyAccountInSpecificYear(int yearId, string mask)
        {
            var pattern = new Regex("^" + Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
            return this.companyData.ReadAccounts(yearId).Any(account => pattern.IsMatch(account));
        }
    }
}
