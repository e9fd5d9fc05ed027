/*
 * Computes non-tax account balances and posting listings from the company's accounting records. A
 * caller first stores a working list of accounts for a year with UpdateAccountsVirtualSettings;
 * ReadVirtualAccounts then turns each stored account into a debit or credit balance.
 * ReadAccountsWithRecords instead takes its account list as XML and lists every matching record
 * with level, period and Roman period numbers. Both rely on ReadRecords, which covers an account
 * together with its analytic accounts, either for one month or cumulatively up to that month. View
 * settings and the working lists live only in this instance's memory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Sage.PL.FK.Api.BusinessLayer.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Konta niepodatkowe z danych firmy: salda i zapisy kont (z kontami analitycznymi) liczone z zapisów na kontach;
    /// ustawienia okna i lista robocza kont trzymane w pamięci
    /// </summary>
    public class NonTaxAccountsRepository : INonTaxAccountsRepository
    {
        /// <summary>
        /// Roman labels for period numbers 1 to 24; ReadAccountsWithRecords clamps period numbers
        /// into this range.
        /// </summary>
        private static readonly string[] RomanNumbers = { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII", "XIII", "XIV", "XV", "XVI", "XVII", "XVIII", "XIX", "XX", "XXI", "XXII", "XXIII", "XXIV" };

        private readonly CompanyData companyData;
        private readonly IPeriodRepository periodRepository;
        /// <summary>
        /// Keyed as "yearId/userId"; for example, year 5 and user 12 give "5/12".
        /// </summary>
        private readonly ConcurrentDictionary<string, NonTaxAccountsParamsViewSettings> viewSettings = new ConcurrentDictionary<string, NonTaxAccountsParamsViewSettings>();
        /// <summary>
        /// The list for a year is replaced as a whole on each update, so a reader gets either the
        /// old list or the new one.
        /// </summary>
        private readonly ConcurrentDictionary<short, List<NonTaxAccountDTO>> virtualAccounts = new ConcurrentDictionary<short, List<NonTaxAccountDTO>>();

        public NonTaxAccountsRepository(CompanyData companyData, IPeriodRepository periodRepository)
        {
            this.companyData = companyData;
            this.periodRepository = periodRepository;
        }

        public NonTaxAccountsParamsViewSettings ReadNonTaxAccountsParamsViewSettings(short yearId, int userId)
        {
            // Null when nothing has been stored for that year and user in this instance.
            return this.viewSettings.TryGetValue(yearId + "/" + userId, out NonTaxAccountsParamsViewSettings settings) ? settings : null;
        }

        public void UpdateNonTaxAccountsParamsViewSettings(NonTaxAccountsParamsViewSettings settings, short yearId, int userId)
        {
            this.viewSettings[yearId + "/" + userId] = settings;
        }

        public void UpdateAccountsVirtualSettings(NonTaxAccountsSettings settings, short yearId)
        {
            // Only Account and Kind are kept; names and balances are computed each time they are
            // read.
            this.virtualAccounts[yearId] = settings.Accounts.Select(a => new NonTaxAccountDTO { Account = a.Account, Kind = a.Kind }).ToList();
        }

        public IEnumerable<NonTaxAccountDTO> ReadVirtualAccounts(short yearId, bool includeBuffer, bool includeFinancialResults, bool accumulated, DateTime periodDate, int userId)
        {
            // A year with no stored list gives an empty result.
            if (!this.virtualAccounts.TryGetValue(yearId, out List<NonTaxAccountDTO> accounts))
            {
                return new List<NonTaxAccountDTO>();
            }

            return accounts.Select(a =>
            {
                var records = this.ReadRecords(a.Account, yearId, includeBuffer, includeFinancialResults, accumulated, periodDate).ToList();
                // Balance is debit minus credit. A positive balance goes to DebitBalance and a
                // negative one to CreditBalance, so one of the two is always zero; 300 debit and
                // 500 credit give CreditBalance 200.
                decimal balance = records.Sum(r => r.DebitAmount) - records.Sum(r => r.CreditAmount);
                return new NonTaxAccountDTO
                {
                    Account = a.Account,
                    Kind = a.Kind,
                    FullName = this.companyData.ReadAccountName(a.Account),
                    DebitBalance = Math.Max(balance, 0m),
                    CreditBalance = Math.Max(-balance, 0m)
                };
            }).ToList();
        }

        public IEnumerable<NonTaxAccountsRecordsDTO> ReadAccountsWithRecords(string accounts, short yearId, bool includeBuffer, bool includeFinancialResults, bool accumulated, DateTime periodDate)
        {
            // The accounts string must be XML of NonTaxAccountsSettings; XmlSerializer throws
            // InvalidOperationException when it cannot read it.
            var settings = (NonTaxAccountsSettings)new XmlSerializer(typeof(NonTaxAccountsSettings)).Deserialize(new StringReader(accounts));
            // If the year is unknown, the period date itself serves as the year start, so period
            // numbers count from its month.
            DateTime yearBegin = this.periodRepository.ReadFinancialYear(yearId)?.BeginDate ?? periodDate;
            return settings.Accounts.SelectMany(account =>
            {
                int[] levels = CompanyData.Sorts(account.Account);
                return this.ReadRecords(account.Account, yearId, includeBuffer, includeFinancialResults, accumulated, periodDate).Select(r =>
                {
                    // Months since the year's first month plus one: for a year beginning in month
                    // 7, a record in month 2 of the next year gets 12 + 2 - 7 + 1 = 8.
                    int periodNumber = (r.PeriodDate.Year - yearBegin.Year) * 12 + r.PeriodDate.Month - yearBegin.Month + 1;
                    // Period numbers below 1 show as "I" and above 24 as "XXIV", so the Roman
                    // lookup never leaves the array.
                    return new NonTaxAccountsRecordsDTO
                    {
                        Account = account.Account,
                        FullName = this.companyData.ReadAccountName(account.Account),
                        Kind = account.KindDescription,
                        Synt = levels[0], Poz1 = levels[1], Poz2 = levels[2], Poz3 = levels[3], Poz4 = levels[4], Poz5 = levels[5],
                        Period = r.PeriodDate.ToString("yyyy-MM"),
                        PeriodNumber = periodNumber,
                        PeriodRomanNumber = RomanNumbers[Math.Min(Math.Max(periodNumber, 1), RomanNumbers.Length) - 1],
                        DocumentId = r.Id,
                        DocumentDate = r.DocumentDate,
                        OperationDate = r.OperationDate,
                        EvidenceNumber = r.DocumentNumber.ToString(),
                        DocumentName = r.DocumentNumberText,
                        DebitBalance = r.DebitAmount,
                        CreditBalance = r.CreditAmount
                    };
                });
            }).ToList();
        }

        /// <summary>
        /// Zapisy konta i jego kont analitycznych w roku: narastająco od początku roku albo za sam miesiąc daty okresu
        /// </summary>
        private IEnumerable<AccountingRecordsCardIndexDTO> ReadRecords(string account, short yearId, bool includeBuffer, bool includeFinancialResults, bool accumulated, DateTime periodDate)
        {
            // The upper bound is exclusive and falls on the first day of the next month, so the
            // whole month of periodDate is included whatever its day.
            var periodTo = FunctionParametersPeriod.MonthBegin(periodDate).AddMonths(1);
            // Cumulative mode has no lower date bound; the YearId filter alone limits the records
            // to the year.
            var periodFrom = accumulated ? DateTime.MinValue : FunctionParametersPeriod.MonthBegin(periodDate);
            // Records with a non-zero IncludeFinancialResult are left out unless requested. The
            // query is lazy, and each call enumerates it afresh.
            return this.companyData.AccountingRecords.Where(r => r.YearId == yearId
                && CompanyData.IsAccountOrAnalytic(r.Account, account)
                && r.PeriodDate >= periodFrom && r.PeriodDate < periodTo
                && (includeBuffer || !r.Buffer)
                && (includeFinancialResults || r.IncludeFinancialResult == 0));
        }
    }
}
