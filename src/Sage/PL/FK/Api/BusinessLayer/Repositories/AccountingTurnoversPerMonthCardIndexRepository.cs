/*
 * Produces one row per month of a single account's turnover, computed from the company data's
 * records and opening balances. GetSqlFunctionDbParameters turns the filter manager's name-value
 * pairs into '@'-prefixed SQL parameters. ReadTurnoversPerMonth takes the function's positional
 * parameter array and builds the rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kartoteka obrotów miesięcznych: parametry zapytania okna wg jego menadżera filtra, obroty liczone z zapisów i bilansów otwarcia danych firmy
    /// </summary>
    public class AccountingTurnoversPerMonthCardIndexRepository : IAccountingTurnoversPerMonthCardIndexRepository
    {
        private readonly IAccountingTurnoversPerMonthCardIndexFilterManager filterManager;
        private readonly CompanyData companyData;
        private readonly IPeriodRepository periodRepository;

        public AccountingTurnoversPerMonthCardIndexRepository(IAccountingTurnoversPerMonthCardIndexFilterManager filterManager, CompanyData companyData, IPeriodRepository periodRepository)
        {
            this.filterManager = filterManager;
            this.companyData = companyData;
            this.periodRepository = periodRepository;
        }

        public IEnumerable<SqlParameter> GetSqlFunctionDbParameters(IUniqueElement uniqueElement)
        {
            // Each name gets an '@' prefix while the value passes through unchanged; ToList
            // performs the conversion once, immediately.
            return this.filterManager.GetQueryParametersFor(uniqueElement).Select(p => new SqlParameter("@" + p.Item1, p.Item2)).ToList();
        }

        public IEnumerable<AccountingTurnoversPerMonthCardIndexDTO> ReadTurnoversPerMonth(object[] functionParameters)
        {
            // Parametry funkcji: rok, konto, okres od i do, bufor, BO, konta pozabilansowe, przeksięgowania, waluta
            var year = functionParameters == null ? null : this.periodRepository.ReadFinancialYear(Convert.ToInt16(functionParameters[0]));
            string account = (string)functionParameters?[1];
            // No parameters, an unknown year or an empty account each give an empty list.
            if (year == null || string.IsNullOrEmpty(account))
            {
                return new List<AccountingTurnoversPerMonthCardIndexDTO>();
            }

            DateTime periodTo = FunctionParametersPeriod.MonthEnd((DateTime)functionParameters[3]);
            // A flag is on only for the value 1; any other number means off.
            bool buffer = Convert.ToInt32(functionParameters[4]) == 1;
            decimal includedBO = Convert.ToInt32(functionParameters[5]) == 1 ? 1m : 0m;
            // Records are taken from the start of the year, not from the first month shown, so
            // year-to-date sums and balances include earlier months.
            var records = this.companyData.AccountingRecords
                .Where(r => CompanyData.IsAccountOrAnalytic(r.Account, account) && r.PeriodDate >= year.BeginDate && r.PeriodDate <= periodTo && (buffer || !r.Buffer)
                    && CompanyData.IsInCurrency(r.Currency, (string)functionParameters[8]))
                .ToList();
            // Opening balances are summed over every account that IsAccountOrAnalytic accepts for
            // the requested account, and the same totals appear in every row.
            var openingBalances = this.companyData.OpeningBalances.Where(b => b.YearId == year.Id && CompanyData.IsAccountOrAnalytic(b.Account, account)).ToList();
            decimal debitOpeningBalance = openingBalances.Sum(b => b.DebitAmount);
            decimal creditOpeningBalance = openingBalances.Sum(b => b.CreditAmount);

            var rows = new List<AccountingTurnoversPerMonthCardIndexDTO>();
            // Months run from the first day of the 'from' month up to periodTo; if 'from' falls
            // after 'to', no rows are produced.
            for (DateTime month = FunctionParametersPeriod.MonthBegin((DateTime)functionParameters[2]); month <= periodTo; month = month.AddMonths(1))
            {
                var untilMonthEnd = records.Where(r => r.PeriodDate < month.AddMonths(1)).ToList();
                var inMonth = untilMonthEnd.Where(r => r.PeriodDate >= month).ToList();
                // The balance always includes the opening balance, while the YTD amounts include
                // it only when the BO flag is set. Example: BO debit 100, March debit 30, April
                // credit 50, flag 0. The April row then has credit 50, YTD debit 30, YTD credit 50
                // and a debit balance of 80. With flag 1, YTD debit becomes 130.
                decimal balance = debitOpeningBalance - creditOpeningBalance + untilMonthEnd.Sum(r => r.DebitAmount - r.CreditAmount);
                rows.Add(new AccountingTurnoversPerMonthCardIndexDTO
                {
                    Id = rows.Count + 1,
                    YearId = year.Id,
                    Account = account,
                    Period = month,
                    DebitOpeningBalance = debitOpeningBalance,
                    CreditOpeningBalance = creditOpeningBalance,
                    DebitAmount = inMonth.Sum(r => r.DebitAmount),
                    CreditAmount = inMonth.Sum(r => r.CreditAmount),
                    DebitAmountYTD = untilMonthEnd.Sum(r => r.DebitAmount) + includedBO * debitOpeningBalance,
                    CreditAmountYTD = untilMonthEnd.Sum(r => r.CreditAmount) + includedBO * creditOpeningBalance,
                    DebitBalance = Math.Max(balance, 0m),
                    CreditBalance = Math.Max(-balance, 0m)
                });
            }

            return rows;
        }
    }
}
