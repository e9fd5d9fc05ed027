using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Drzewo obrotów kont: pozycje liczone z zapisów i bilansów otwarcia danych firmy wg parametrów okna
    /// z menadżera filtra obrotów
    /// </summary>
    public class AccountingTurnoversTreeCardIndexRepository : IAccountingTurnoversTreeCardIndexRepository
    {
        private readonly CompanyData companyData;
        private readonly IPeriodRepository periodRepository;
        private readonly IAccountingTurnoversCardIndexFilterManager filterManager;
        private readonly IMetadataDTOFactory metadataDTOFactory;
        private int lastId;

        public AccountingTurnoversTreeCardIndexRepository(CompanyData companyData, IPeriodRepository periodRepository,
            IAccountingTurnoversCardIndexFilterManager filterManager, IMetadataDTOFactory metadataDTOFactory)
        {
            this.companyData = companyData;
            this.periodRepository = periodRepository;
            this.filterManager = filterManager;
            this.metadataDTOFactory = metadataDTOFactory;
        }

        public AccountingTurnoverParameters GetCurrentWindowParams(IUniqueElement uniqueElement)
        {
            return this.metadataDTOFactory.CreateFromData<AccountingTurnoverParameters>(this.filterManager.GetParametersFor(uniqueElement));
        }

        public Task<IEnumerable<AccountingTurnoversCardIndexDTO>> ReadPositions(IUniqueElement uniqueElement, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var parameters = this.GetCurrentWindowParams(uniqueElement);
                var plan = this.ReadPlan(parameters);
                var filters = (parameters.Account.Value ?? string.Empty).Split(';').Select(f => f.Trim()).Where(f => f.Length > 0).ToList();
                var matching = plan.Where(account => filters.Count == 0 || filters.Any(filter => Matches(account, filter))).ToList();
                // Tylko konta najwyższego poziomu: konto, którego konto nadrzędne też pasuje, jest jego dzieckiem
                var accounts = matching.Where(account => !matching.Any(other => account.StartsWith(other + "-")));
                return this.ReadRows(accounts, plan, parameters, token);
            }, token);
        }

        public Task<IEnumerable<AccountingTurnoversCardIndexDTO>> ReadChildrenPositions(AccountingTurnoversCardIndexDTO parent, IUniqueElement uniqueElement, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var parameters = this.GetCurrentWindowParams(uniqueElement);
                var plan = this.ReadPlan(parameters);
                string parentAccount = plan.FirstOrDefault(account => Sorts(account).SequenceEqual(new[] { parent.Sort0, parent.Sort1, parent.Sort2, parent.Sort3, parent.Sort4, parent.Sort5 }));
                var children = parentAccount == null ? Enumerable.Empty<string>()
                    : plan.Where(account => account.StartsWith(parentAccount + "-") && account.IndexOf('-', parentAccount.Length + 1) < 0);
                return this.ReadRows(children, plan, parameters, token);
            }, token);
        }

        /// <summary>
        /// Plan kont roku obrotowego, w którym zaczyna się okres okna; konta pozabilansowe tylko gdy parametry je obejmują
        /// </summary>
        private List<string> ReadPlan(AccountingTurnoverParameters parameters)
        {
            var year = this.periodRepository.ReadFinancialYearByDate(parameters.PeriodFrom.Value);
            return year == null ? new List<string>() : this.companyData.ReadAccounts(year.Id)
                .Where(account => parameters.OffBalanceAccounts.Value || !this.companyData.OffBalanceAccounts.Contains(account.Split('-')[0])).ToList();
        }

        private IEnumerable<AccountingTurnoversCardIndexDTO> ReadRows(IEnumerable<string> accounts, List<string> plan, AccountingTurnoverParameters parameters, CancellationToken token)
        {
            var year = this.periodRepository.ReadFinancialYearByDate(parameters.PeriodFrom.Value);
            DateTime periodFrom = new DateTime(parameters.PeriodFrom.Value.Year, parameters.PeriodFrom.Value.Month, 1);
            DateTime periodTo = new DateTime(parameters.PeriodTo.Value.Year, parameters.PeriodTo.Value.Month, 1).AddMonths(1).AddDays(-1);
            string currency = parameters.EXTCurrency.Value;
            var leaves = plan.Where(account => !plan.Any(other => other.StartsWith(account + "-")))
                .Select(account => this.ReadLeaf(account, year, periodFrom, periodTo, parameters.Buffer.Value, currency)).ToList();

            var rows = new List<AccountingTurnoversCardIndexDTO>();
            foreach (string account in accounts.OrderBy(a => a, StringComparer.Ordinal))
            {
                token.ThrowIfCancellationRequested();
                var own = leaves.Where(leaf => CompanyData.IsAccountOrAnalytic(leaf.Account, account)).ToList();
                int[] sorts = Sorts(account);
                decimal openingBalance = own.Sum(l => l.OpeningBalance);
                decimal balance = own.Sum(l => l.OpeningBalance + l.DebitYTD - l.CreditYTD);
                decimal debitOpeningBalanceTwoSided = own.Sum(l => Math.Max(l.OpeningBalance, 0m));
                decimal creditOpeningBalanceTwoSided = own.Sum(l => Math.Max(-l.OpeningBalance, 0m));
                decimal includedBO = parameters.IncludeBO.Value ? 1m : 0m;
                var row = new AccountingTurnoversCardIndexDTO
                {
                    Id = Interlocked.Increment(ref this.lastId),
                    Account = account,
                    AccountName = this.companyData.AccountNames.TryGetValue(account, out string name) ? name : null,
                    Sort0 = sorts[0], Sort1 = sorts[1], Sort2 = sorts[2], Sort3 = sorts[3], Sort4 = sorts[4], Sort5 = sorts[5],
                    LastLevel = !plan.Any(other => other.StartsWith(account + "-")),
                    DebitAmount = own.Sum(l => l.Debit),
                    CreditAmount = own.Sum(l => l.Credit),
                    DebitOpeningBalance_OneSided = Math.Max(openingBalance, 0m),
                    CreditOpeningBalance_OneSided = Math.Max(-openingBalance, 0m),
                    DebitOpeningBalance_TwoSided = debitOpeningBalanceTwoSided,
                    CreditOpeningBalance_TwoSided = creditOpeningBalanceTwoSided,
                    DebitAmountYTD_WithOneSidedBO = own.Sum(l => l.DebitYTD) + includedBO * Math.Max(openingBalance, 0m),
                    CreditAmountYTD_WithOneSidedBO = own.Sum(l => l.CreditYTD) + includedBO * Math.Max(-openingBalance, 0m),
                    DebitAmountYTD_WithTwoSidedBO = own.Sum(l => l.DebitYTD) + includedBO * debitOpeningBalanceTwoSided,
                    CreditAmountYTD_WithTwoSidedBO = own.Sum(l => l.CreditYTD) + includedBO * creditOpeningBalanceTwoSided,
                    DebitBalance_OneSided = Math.Max(balance, 0m),
                    CreditBalance_OneSided = Math.Max(-balance, 0m),
                    DebitBalance_TwoSided = own.Sum(l => Math.Max(l.OpeningBalance + l.DebitYTD - l.CreditYTD, 0m)),
                    CreditBalance_TwoSided = own.Sum(l => Math.Max(-(l.OpeningBalance + l.DebitYTD - l.CreditYTD), 0m))
                };
                row.HasActiveChildAccounts = !row.LastLevel;
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Obroty konta ostatniego poziomu: w okresie, od początku roku do końca okresu i saldo bilansu otwarcia (Wn - Ma)
        /// </summary>
        private (string Account, decimal OpeningBalance, decimal Debit, decimal Credit, decimal DebitYTD, decimal CreditYTD) ReadLeaf(
            string account, Sage.PL.FK.Api.Interfaces.Models.FinancialYear year, DateTime periodFrom, DateTime periodTo, bool buffer, string currency)
        {
            var records = this.companyData.AccountingRecords
                .Where(r => r.Account == account && r.PeriodDate >= year.BeginDate && r.PeriodDate <= periodTo && (buffer || !r.Buffer)
                    && (string.IsNullOrEmpty(currency) || r.Currency == currency))
                .ToList();
            var openingBalance = this.companyData.OpeningBalances.Where(b => b.YearId == year.Id && b.Account == account).Sum(b => b.DebitAmount - b.CreditAmount);
            var inPeriod = records.Where(r => r.PeriodDate >= periodFrom).ToList();
            return (account, openingBalance, inPeriod.Sum(r => r.DebitAmount), inPeriod.Sum(r => r.CreditAmount), records.Sum(r => r.DebitAmount), records.Sum(r => r.CreditAmount));
        }

        /// <summary>
        /// Numery segmentów konta (np. "201-1-15": 201, 1, 15, 0, 0, 0)
        /// </summary>
        private static int[] Sorts(string account)
        {
            var sorts = new int[6];
            var segments = account.Split('-');
            for (int i = 0; i < segments.Length && i < sorts.Length; i++)
            {
                int.TryParse(segments[i], out sorts[i]);
            }

            return sorts;
        }

        /// <summary>
        /// Konto objęte filtrem: to samo konto albo konto pasujące do maski ('*', '?')
        /// </summary>
        private static bool Matches(string account, string filter)
        {
            return account == filter || AccountsMaskValidationService.MaskPattern(filter).IsMatch(account);
        }
    }
}
