/*
 * Computes the rows of the account turnover tree from the in-memory company data. ReadPositions
 * and ReadChildrenPositions read the window's parameters through the filter manager and the
 * metadata factory, while ReadTurnovers takes a positional parameter array. Each path builds a
 * Window, loads the year's plan with ReadPlan and passes the chosen accounts to ReadRows. ReadRows
 * computes each last-level account once with ReadLeaf and sums those leaves into every row they
 * belong to. Row ids come from the shared lastId counter, so they keep growing across calls
 * instead of restarting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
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
        /// <summary>
        /// Shared by all calls on this instance and advanced with Interlocked, because the position
        /// reads run on pool threads and may overlap.
        /// </summary>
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
            // Parameters are rebuilt from the filter manager's data on every call, so each tree
            // read uses the window's latest settings.
            return this.metadataDTOFactory.CreateFromData<AccountingTurnoverParameters>(this.filterManager.GetParametersFor(uniqueElement));
        }

        public Task<IEnumerable<AccountingTurnoversCardIndexDTO>> ReadPositions(IUniqueElement uniqueElement, CancellationToken token)
        {
            // The token is passed to Task.Run, so a token cancelled before the task starts keeps
            // it from running; ReadRows also checks the token for each account.
            return Task.Run(() =>
            {
                var window = this.ReadWindow(this.GetCurrentWindowParams(uniqueElement));
                var plan = this.ReadPlan(window);
                // Tylko konta najwyższego poziomu: konto, którego konto nadrzędne też pasuje, jest jego dzieckiem
                return this.ReadRows(CompanyData.Roots(MatchingAccounts(plan, window)), plan, window, token);
            }, token);
        }

        public Task<IEnumerable<AccountingTurnoversCardIndexDTO>> ReadChildrenPositions(AccountingTurnoversCardIndexDTO parent, IUniqueElement uniqueElement, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var window = this.ReadWindow(this.GetCurrentWindowParams(uniqueElement));
                var plan = this.ReadPlan(window);
                // The parent is matched by its six sort values, not by account text; if no plan
                // account has those values, the result is empty.
                string parentAccount = plan.FirstOrDefault(account => CompanyData.Sorts(account).SequenceEqual(new[] { parent.Sort0, parent.Sort1, parent.Sort2, parent.Sort3, parent.Sort4, parent.Sort5 }));
                // Only direct children qualify: the account must start with the parent followed by
                // '-' and contain no further '-'. For parent 201, 201-1 qualifies, while 201-1-5
                // is rejected because a '-' is found at index 5.
                var children = parentAccount == null ? Enumerable.Empty<string>()
                    : plan.Where(account => account.StartsWith(parentAccount + "-") && account.IndexOf('-', parentAccount.Length + 1) < 0);
                return this.ReadRows(children, plan, window, token);
            }, token);
        }

        public IEnumerable<AccountingTurnoversCardIndexDTO> ReadTurnovers(object[] functionParameters)
        {
            if (functionParameters == null)
            {
                // A null array gives an empty sequence instead of an exception.
                return Enumerable.Empty<AccountingTurnoversCardIndexDTO>();
            }

            // Parametry funkcji: rok, konto, rodzaj, okres od i do, bufor, BO, konta pozabilansowe, przeksięgowania, waluta
            var window = new Window(this.periodRepository.ReadFinancialYear(Convert.ToInt16(functionParameters[0])), (DateTime)functionParameters[3], (DateTime)functionParameters[4],
                (string)functionParameters[1], (string)functionParameters[2], Convert.ToInt32(functionParameters[5]) == 1, Convert.ToInt32(functionParameters[6]) == 1,
                Convert.ToInt32(functionParameters[7]) == 1, (string)functionParameters[9]);
            var plan = this.ReadPlan(window);
            var matching = MatchingAccounts(plan, window);
            // Unlike ReadPositions, this returns every plan account that IsAccountOrAnalytic
            // relates to a matching account, not only the roots. It runs synchronously without
            // cancellation, and ToList computes all rows before returning.
            return this.ReadRows(plan.Where(account => matching.Any(other => CompanyData.IsAccountOrAnalytic(account, other))), plan, window, CancellationToken.None).ToList();
        }

        /// <summary>
        /// Okno parametrów drzewa: rok obrotowy, w którym zaczyna się okres okna
        /// </summary>
        private Window ReadWindow(AccountingTurnoverParameters parameters)
        {
            // The year is taken from the date on which the period starts; the Window constructor
            // then widens the period to whole months.
            return new Window(this.periodRepository.ReadFinancialYearByDate(parameters.PeriodFrom.Value), parameters.PeriodFrom.Value, parameters.PeriodTo.Value,
                parameters.Account.Value, parameters.Kind.Value, parameters.Buffer.Value, parameters.IncludeBO.Value, parameters.OffBalanceAccounts.Value, parameters.EXTCurrency.Value);
        }

        /// <summary>
        /// Plan kont roku obrotowego okna; konta pozabilansowe tylko gdy parametry je obejmują
        /// </summary>
        private List<string> ReadPlan(Window window)
        {
            // With no financial year the plan is empty, which leaves nothing for the later steps
            // to match.
            return window.Year == null ? new List<string>() : this.companyData.ReadAccounts(window.Year.Id)
                .Where(account => window.OffBalanceAccounts || !this.companyData.IsOffBalance(account)).ToList();
        }

        /// <summary>
        /// Konta planu objęte filtrem kont okna (konta i maski oddzielone ';'; brak filtra - wszystkie konta):
        /// to samo konto albo konto pasujące do maski ('*', '?')
        /// </summary>
        private static List<string> MatchingAccounts(List<string> plan, Window window)
        {
            // Patterns are built once per call and reused for every account in the plan.
            var patterns = CompanyData.ReadAccountFilters(window.Account).Select(AccountsMaskValidationService.MaskPattern).ToList();
            return plan.Where(account => patterns.Count == 0 || patterns.Any(pattern => pattern.IsMatch(account))).ToList();
        }

        /// <summary>
        /// Wiersze kont: obroty ich kont ostatniego poziomu; konta spoza rodzaju kont okna (aktywne, nieaktywne) pominięte
        /// </summary>
        private IEnumerable<AccountingTurnoversCardIndexDTO> ReadRows(IEnumerable<string> accounts, List<string> plan, Window window, CancellationToken token)
        {
            // Ordinal ordering fixes both the row order and the order in which ids are handed out.
            var ordered = accounts.OrderBy(a => a, StringComparer.Ordinal).ToList();
            // Each last-level account under any requested account is computed once here, so a leaf
            // shared by a row and its ancestors is not re-read from the records for each row.
            var leaves = plan.Where(account => CompanyData.IsLastLevel(plan, account) && ordered.Any(a => CompanyData.IsAccountOrAnalytic(account, a)))
                .Select(account => this.ReadLeaf(account, window)).ToList();

            var rows = new List<AccountingTurnoversCardIndexDTO>();
            foreach (string account in ordered)
            {
                // Throws OperationCanceledException when the token is cancelled; because the same
                // token was given to Task.Run, the returned task ends as cancelled.
                token.ThrowIfCancellationRequested();
                var own = leaves.Where(leaf => CompanyData.IsAccountOrAnalytic(leaf.Account, account)).ToList();
                // The kind filter looks at the activity of the row's own leaves; a row outside the
                // kind is skipped and takes no id.
                if (!CompanyData.IsOfKind(window.Kind, own.Select(l => l.Active)))
                {
                    continue;
                }

                int[] sorts = CompanyData.Sorts(account);
                // One-sided amounts net the leaves first and then split the total into debit and
                // credit; two-sided amounts split each leaf and then add up the sides. Leaves with
                // opening balances of +100 and -40 give a one-sided debit of 60 and credit of 0,
                // but a two-sided debit of 100 and credit of 40.
                decimal openingBalance = own.Sum(l => l.OpeningBalance);
                decimal balance = own.Sum(l => l.OpeningBalance + l.DebitYTD - l.CreditYTD);
                decimal debitOpeningBalanceTwoSided = own.Sum(l => Math.Max(l.OpeningBalance, 0m));
                decimal creditOpeningBalanceTwoSided = own.Sum(l => Math.Max(-l.OpeningBalance, 0m));
                // IncludeBO adds the opening balance only to the YTD amounts; the balances below
                // always contain it.
                decimal includedBO = window.IncludeBO ? 1m : 0m;
                // IsDictionary falls back to 0 when the year has no marker for the account, and
                // AccountName falls back to null when the name is unknown. The balance pairs use
                // the same one-sided and two-sided split as the opening balances.
                var row = new AccountingTurnoversCardIndexDTO
                {
                    Id = Interlocked.Increment(ref this.lastId),
                    YearId = window.Year.Id,
                    Account = account,
                    AccountName = this.companyData.AccountNames.TryGetValue(account, out string name) ? name : null,
                    Sort0 = sorts[0], Sort1 = sorts[1], Sort2 = sorts[2], Sort3 = sorts[3], Sort4 = sorts[4], Sort5 = sorts[5],
                    LastLevel = CompanyData.IsLastLevel(plan, account),
                    IsDictionary = this.companyData.AccountsMarkers.FirstOrDefault(m => m.YearId == window.Year.Id && m.Account == account)?.IsDictionary ?? 0,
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
                // Only accounts that are not last-level can report active child accounts; the flag
                // is true when at least one of their leaves is active.
                row.HasActiveChildAccounts = !row.LastLevel && own.Any(l => l.Active);
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Obroty konta ostatniego poziomu: w okresie, od początku roku do końca okresu, saldo bilansu otwarcia (Wn - Ma) i aktywność konta w roku
        /// </summary>
        private (string Account, decimal OpeningBalance, decimal Debit, decimal Credit, decimal DebitYTD, decimal CreditYTD, bool Active) ReadLeaf(string account, Window window)
        {
            // Takes records from the start of the year to the end of the period in the window's
            // currency; buffered records count only when Buffer is set.
            var records = this.companyData.AccountingRecords
                .Where(r => r.Account == account && r.PeriodDate >= window.Year.BeginDate && r.PeriodDate <= window.PeriodTo && (window.Buffer || !r.Buffer)
                    && CompanyData.IsInCurrency(r.Currency, window.Currency))
                .ToList();
            // The opening balance is netted as debit minus credit for this exact account, so a
            // positive value is a debit balance.
            var openingBalance = this.companyData.OpeningBalances.Where(b => b.YearId == window.Year.Id && b.Account == account).Sum(b => b.DebitAmount - b.CreditAmount);
            // Period turnover uses records from PeriodFrom on, while the YTD values use the whole
            // list.
            var inPeriod = records.Where(r => r.PeriodDate >= window.PeriodFrom).ToList();
            return (account, openingBalance, inPeriod.Sum(r => r.DebitAmount), inPeriod.Sum(r => r.CreditAmount), records.Sum(r => r.DebitAmount), records.Sum(r => r.CreditAmount),
                this.companyData.IsActive(account, window.Year, window.Buffer));
        }

        /// <summary>
        /// Okno obrotów: rok obrotowy, okres od pierwszego dnia miesiąca "od" do ostatniego dnia miesiąca "do", filtr kont i opcje parametrów
        /// </summary>
        private class Window
        {
            public Window(FinancialYear year, DateTime periodFrom, DateTime periodTo, string account, string kind, bool buffer, bool includeBO, bool offBalanceAccounts, string currency)
            {
                this.Year = year;
                // Both ends are widened here, so every caller, including the array path, gets
                // whole-month bounds.
                this.PeriodFrom = FunctionParametersPeriod.MonthBegin(periodFrom);
                this.PeriodTo = FunctionParametersPeriod.MonthEnd(periodTo);
                this.Account = account;
                this.Kind = kind;
                this.Buffer = buffer;
                this.IncludeBO = includeBO;
                this.OffBalanceAccounts = offBalanceAccounts;
                this.Currency = currency;
            }

            /// <summary>
            /// Null when no financial year was found; ReadPlan then returns an empty plan.
            /// </summary>
            public FinancialYear Year { get; }

            public DateTime PeriodFrom { get; }

            public DateTime PeriodTo { get; }

            public string Account { get; }

            public string Kind { get; }

            public bool Buffer { get; }

            public bool IncludeBO { get; }

            public bool OffBalanceAccounts { get; }

            public string Currency { get; }
        }
    }
}
