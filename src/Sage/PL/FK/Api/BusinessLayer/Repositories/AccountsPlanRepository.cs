/*
 * Answers chart-of-accounts questions from the company data's per-year plan lists, where an
 * account's id is its 1-based position in that year's list.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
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
            // Counts '-'-separated segments: with level 2, "201-1-15" (three segments) is returned
            // and "201-1" is not; null or empty entries are skipped.
            return accounts.Where(account => !string.IsNullOrEmpty(account) && account.Split('-').Length > level).ToList();
        }

        public bool CheckIfAccountExistInSpecificYear(int yearId, string account)
        {
            // False for a year with no plan, because ReadAccounts then gives an empty list.
            return this.companyData.ReadAccounts(yearId).Contains(account);
        }

        public IEnumerable<AccountsPlanDTO> GetSyntheticsByYearAndAccounts(short yearId, List<string> accounts, bool startsWith)
        {
            List<string> plan = this.companyData.ReadAccounts(yearId);
            // Only plain numeric synthetics qualify; with startsWith, "20" selects "201" and
            // "202", otherwise matching is exact.
            return plan.Select((account, index) => new { account, id = index + 1 })
                .Where(a => !a.account.Contains("-") && int.TryParse(a.account, out _)
                    && accounts.Any(x => startsWith ? a.account.StartsWith(x) : a.account == x))
                .Select(a => new AccountsPlanDTO { id = a.id, syntet = int.Parse(a.account), nazwa = this.companyData.ReadAccountName(a.account) })
                .ToList();
        }

        public int? GetSpecialAccountSyntheticByYearAndType(short yearId, int type)
        {
            // Null when the type has no special account or that synthetic is missing from the
            // year's plan.
            return this.companyData.SpecialAccounts.TryGetValue(type, out string account) && this.companyData.ReadAccounts(yearId).Contains(account)
                ? int.Parse(account)
                : (int?)null;
        }
    }
}
