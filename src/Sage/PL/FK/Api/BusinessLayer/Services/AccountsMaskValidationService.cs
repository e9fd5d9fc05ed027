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
            var pattern = MaskPattern(mask);
            return this.companyData.ReadAccounts(yearId).Any(account => pattern.IsMatch(account));
        }

        /// <summary>
        /// Wzorzec maski: '*' to dowolny ciąg znaków, '?' jeden znak
        /// </summary>
        public static Regex MaskPattern(string mask)
        {
            return new Regex("^" + Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
        }
    }
}
