/*
 * Answers financial-year questions from the company data. It looks years up by id or by a date
 * inside them, lists a year's months as first-of-month dates or "yyyy-MM" strings, and picks the
 * current year. Unknown ids give null or an empty sequence rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Lata obrachunkowe z danych firmy
    /// </summary>
    public class PeriodRepository : IPeriodRepository
    {
        private readonly CompanyData companyData;

        public PeriodRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public IEnumerable<FinancialYear> ReadAllFinancialYears()
        {
            return this.companyData.FinancialYears.ToList();
        }

        public FinancialYear ReadFinancialYear(int yearId)
        {
            return this.companyData.FinancialYears.FirstOrDefault(y => y.Id == yearId);
        }

        public FinancialYear ReadFinancialYearByDate(DateTime date)
        {
            // Time of day is ignored and both ends are inclusive; with overlapping years, the
            // first in list order wins.
            return this.companyData.FinancialYears.FirstOrDefault(y => y.BeginDate <= date.Date && date.Date <= y.EndDate);
        }

        /// <summary>
        /// This is an iterator, so the year lookup runs only when the sequence is enumerated.
        /// </summary>
        public IEnumerable<DateTime> ReadFinancialPeriods(short yearId)
        {
            var year = this.ReadFinancialYear(yearId);
            if (year == null)
            {
                yield break;
            }

            // Starts on the first of the begin month even when the year starts later in that
            // month, and includes every month whose first day is not after EndDate; a year running
            // from one month's first day to its twelfth month's last day gives twelve periods.
            for (var period = new DateTime(year.BeginDate.Year, year.BeginDate.Month, 1); period <= year.EndDate; period = period.AddMonths(1))
            {
                yield return period;
            }
        }

        public Tuple<DateTime, DateTime> ReadPeriodsBordersForYear(short yearId)
        {
            var year = this.ReadFinancialYear(yearId);
            return year == null ? null : new Tuple<DateTime, DateTime>(year.BeginDate, year.EndDate);
        }

        public FinancialYear ReadYearForTerm(int year, int month)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for a month outside 1 to
            // 12 or an invalid year.
            return this.ReadFinancialYearByDate(new DateTime(year, month, 1));
        }

        public List<string> ReadAllPeriodsForDocuments(int yearId)
        {
            return this.ReadFinancialPeriods((short)yearId).Select(period => period.ToString("yyyy-MM")).ToList();
        }

        public FinancialYear ReadCurrentFinancialYear()
        {
            // Falls back to the year containing the posting date, or today's date when no posting
            // date is set, and gives null if that finds no year either.
            return this.ReadFinancialYear(this.companyData.CurrentYearId) ?? this.ReadFinancialYearByDate(this.companyData.PostingDate ?? DateTime.Today);
        }

        public List<DateTime> ReadMonthPeriodsForFinancialYear(short yearId)
        {
            return this.ReadFinancialPeriods(yearId).ToList();
        }
    }
}
