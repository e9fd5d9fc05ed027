/*
 * Builds the rows of the last-analytical-level turnover window from the company data. Callers
 * first store a window's parameters under its Uid with
 * UpdateAccountingTurnoversLastAnalyticalLevelParametersSettings. The read methods then look those
 * parameters up by the window's unique id and pass them to ReadRows, which computes each row. A
 * window whose parameters were never stored gets an empty list instead of an error. The summary
 * read keeps only the rows whose ids come from the card-index subquery, so it depends on ReadRows
 * numbering the rows the same way on both calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kartoteka obrotów na ostatnim poziomie analityki: parametry okien trzymane w pamięci wg Uid okna,
    /// obroty liczone z zapisów i bilansów otwarcia danych firmy
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelCardIndexRepository : IAccountingTurnoversLastAnalyticalLevelCardIndexRepository
    {
        private readonly CompanyData companyData;
        private readonly IPeriodRepository periodRepository;
        /// <summary>
        /// Window parameters keyed by Uid. The dictionary is concurrent, so several windows can
        /// store and read at the same time, and storing under an existing Uid overwrites the
        /// earlier parameters.
        /// </summary>
        private readonly ConcurrentDictionary<string, XDocument> parameters = new ConcurrentDictionary<string, XDocument>();

        public AccountingTurnoversLastAnalyticalLevelCardIndexRepository(CompanyData companyData, IPeriodRepository periodRepository)
        {
            this.companyData = companyData;
            this.periodRepository = periodRepository;
        }

        public bool UpdateAccountingTurnoversLastAnalyticalLevelParametersSettings(XDocument parameters)
        {
            string uid = parameters.Root?.Element("Uid")?.Value;
            // Parameters without a Uid could never be found later, so they are refused with false.
            if (string.IsNullOrEmpty(uid))
                return false;

            // Stores a copy, so later changes to the caller's document do not affect the saved
            // parameters.
            this.parameters[uid] = new XDocument(parameters);
            return true;
        }

        public List<AccountingTurnoversLastAnalyticalLevelCardIndexDTO> ReadTurnoversLastAnalyticalLevelSummaryFor(AccountingTurnoversLastAnalyticalLevelCardIndexRequest request)
        {
            var ids = CardIndexSubquery.ReadIds(request.Subquery);
            string uid = (request.RequestOwner as IUniqueElement)?.UniqueId;
            // The owner must expose a unique id that matches a stored Uid; otherwise there is
            // nothing to summarize.
            if (uid == null || !this.parameters.TryGetValue(uid, out XDocument windowParameters))
            {
                return new List<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>();
            }

            // Row ids restart at 1 on every ReadRows call. The subquery ids therefore match only
            // while the parameters and the company data are unchanged since the rows were listed.
            return this.ReadRows(windowParameters.Root).Where(row => ids.Contains(row.Id)).ToList();
        }

        /// <summary>
        /// Wiersze okna (funkcja kartoteki) wskazanego parametrem zapytania "uniqueId", wg jego zapisanych parametrów
        /// </summary>
        public List<AccountingTurnoversLastAnalyticalLevelCardIndexDTO> ReadTurnoversLastAnalyticalLevelFor(IEnumerable<Tuple<string, object>> queryParameters)
        {
            string uid = queryParameters?.FirstOrDefault(p => p.Item1 == "uniqueId")?.Item2 as string;
            return uid != null && this.parameters.TryGetValue(uid, out XDocument windowParameters)
                ? this.ReadRows(windowParameters.Root).ToList()
                : new List<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>();
        }

        /// <summary>
        /// Wiersze okna: konta ostatniego poziomu analityki objęte filtrem kont, rodzajem kont (aktywne, nieaktywne) i kontami pozabilansowymi okna,
        /// w kolejności kont, numerowane od 1
        /// </summary>
        private IEnumerable<AccountingTurnoversLastAnalyticalLevelCardIndexDTO> ReadRows(XElement windowParameters)
        {
            // Okresy to miesiące ("yyyy-MM"): od pierwszego dnia miesiąca Od do ostatniego dnia miesiąca Do
            DateTime periodFrom = DateTime.Parse((string)windowParameters.Element("PeriodFrom"), CultureInfo.InvariantCulture);
            // ReadRows is an iterator, so these parses run only when the result is enumerated; a
            // bad date surfaces at the caller's ToList.
            DateTime periodTo = DateTime.Parse((string)windowParameters.Element("PeriodTo"), CultureInfo.InvariantCulture);
            periodFrom = FunctionParametersPeriod.MonthBegin(periodFrom);
            periodTo = FunctionParametersPeriod.MonthEnd(periodTo);
            // Buffer, IncludeBO and OffBalanceAccounts are true only when the element parses as
            // true; a missing or unparsable element means false.
            bool buffer = bool.TryParse((string)windowParameters.Element("Buffer"), out bool withBuffer) && withBuffer;
            bool includeBO = bool.TryParse((string)windowParameters.Element("IncludeBO"), out bool withBO) && withBO;
            bool offBalanceAccounts = bool.TryParse((string)windowParameters.Element("OffBalanceAccounts"), out bool withOffBalance) && withOffBalance;
            // The financial year is chosen by the start of the period; if no year covers that
            // date, no rows are produced.
            var year = this.periodRepository.ReadFinancialYearByDate(periodFrom);
            if (year == null)
            {
                yield break;
            }

            var inFilter = CompanyData.ReadAccountFilter((string)windowParameters.Element("Account"));
            var plan = this.companyData.ReadAccounts(year.Id);
            var accounts = plan
                .Where(account => CompanyData.IsLastLevel(plan, account))
                .Where(inFilter)
                .Where(account => offBalanceAccounts || !this.companyData.IsOffBalance(account))
                .Where(account => CompanyData.IsOfKind((string)windowParameters.Element("Kind"), new[] { this.companyData.IsActive(account, year, buffer) }))
                .OrderBy(account => account, StringComparer.Ordinal);

            int id = 0;
            foreach (string account in accounts)
            {
                // Records run from the start of the year to the end of the period, so both the
                // period turnover and the accumulated totals come from one list. Buffered records
                // count only when Buffer is set.
                var records = this.companyData.AccountingRecords
                    .Where(r => r.Account == account && r.PeriodDate >= year.BeginDate && r.PeriodDate <= periodTo && (buffer || !r.Buffer))
                    .ToList();
                // Without IncludeBO, the opening balance is zero in every total below.
                var openingBalance = includeBO ? this.companyData.OpeningBalances.FirstOrDefault(b => b.YearId == year.Id && b.Account == account) : null;
                var row = new AccountingTurnoversLastAnalyticalLevelCardIndexDTO
                {
                    Id = ++id,
                    YearId = year.Id,
                    Account = account,
                    BODebitAmount = openingBalance?.DebitAmount ?? 0m,
                    BOCreditAmount = openingBalance?.CreditAmount ?? 0m,
                    DebitAmount = records.Where(r => r.PeriodDate >= periodFrom).Sum(r => r.DebitAmount),
                    CreditAmount = records.Where(r => r.PeriodDate >= periodFrom).Sum(r => r.CreditAmount)
                };
                // Accumulated totals add the opening balance to all records since the start of the
                // year. Example: BO debit 100 with records of debit 50 and credit 200 gives
                // accumulated debit 150 and accumulated credit 200.
                row.AccumulatedDebit = row.BODebitAmount + records.Sum(r => r.DebitAmount);
                row.AccumulatedCredit = row.BOCreditAmount + records.Sum(r => r.CreditAmount);
                // At most one side of the balance is non-zero: continuing the example, the debit
                // balance is 0 and the credit balance is 50.
                row.BalanceDebit = Math.Max(row.AccumulatedDebit - row.AccumulatedCredit, 0m);
                row.BalanceCredit = Math.Max(row.AccumulatedCredit - row.AccumulatedDebit, 0m);
                yield return row;
            }
        }
    }
}
