/*
 * Computes financial statement lines through a stateful, cursor-style interface. A typical
 * sequence is Initialize, then PierwszyUklad or Ustaw to choose an arrangement, then Strona, then
 * SetOkres with a date inside the year, then Oblicz. The caller then walks the lines with Pierwsza
 * and Kolejna, reading the line properties and Wynik per month index. Oblicz stores one value per
 * line and month: lines with accounts take their account balances at month end, and lines without
 * accounts sum their children. StopImmediately makes Kolejna return false until Initialize clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Silnik sprawozdań finansowych liczący pozycje układów z danych firmy: saldo pozycji to bilans otwarcia i zapisy roku jej kont do końca miesiąca
    /// </summary>
    public class BRWInfoService : IBRWInfoInterface
    {
        /// <summary>
        /// Bit of Flagi that adds buffered records to balances; no other bit is read here.
        /// </summary>
        private const int WithBufferFlag = 2;

        private readonly CompanyData companyData;
        private readonly IPeriodRepository periodRepository;

        /// <summary>
        /// These fields carry state between calls, so one instance serves one calculation sequence
        /// at a time.
        /// </summary>
        private AccountingArrangement arrangement;
        private FinancialYear year;
        private List<FinancialStatementLine> lines = new List<FinancialStatementLine>();
        /// <summary>
        /// values[i][m] is line i's result in month m of the year, where month 0 is the year's
        /// first month.
        /// </summary>
        private double[][] values = new double[0][];
        /// <summary>
        /// -1 means before the first line; the line properties and Wynik need a preceding Pierwsza
        /// or Kolejna that returned true.
        /// </summary>
        private int current = -1;
        private bool stopped;

        public BRWInfoService(CompanyData companyData, IPeriodRepository periodRepository)
        {
            this.companyData = companyData;
            this.periodRepository = periodRepository;
        }

        public int Flagi { get; set; }

        public _BRWStrona Strona { get; set; }

        /// <summary>
        /// A balance-type arrangement reports brwtuBilans_RZiS; any other type, or no arrangement
        /// chosen, reports brwtuZestawienie.
        /// </summary>
        public _BRWTypUkladu TypUkladu => this.arrangement?.Type == AccountingArrangementType.balance ? _BRWTypUkladu.brwtuBilans_RZiS : _BRWTypUkladu.brwtuZestawienie;

        public string Opis => this.Line.Description;

        public string Symbol => this.Line.Symbol;

        public int PozWTym => this.Line.PozWTym;

        public int PozABC => this.Line.PozABC;

        public int PozIVX => this.Line.PozIVX;

        public int Poz123 => this.Line.Poz123;

        public int Poz4 => this.Line.Poz4;

        public int Poz5 => this.Line.Poz5;

        private FinancialStatementLine Line => this.lines[this.current];

        public void Initialize()
        {
            this.stopped = false;
            // Lines and values from the previous Oblicz remain until Oblicz or Deinitialize runs
            // again.
            this.arrangement = null;
        }

        public void Deinitialize()
        {
            this.lines = new List<FinancialStatementLine>();
            this.current = -1;
        }

        public bool PierwszyUklad()
        {
            // Takes the first arrangement in list order; false when there are none.
            this.arrangement = this.companyData.AccountingArrangements.FirstOrDefault();
            return this.arrangement != null;
        }

        public void Ustaw(AccountingArrangementType type, string name)
        {
            // When no arrangement matches the type and name, the arrangement stays null and Oblicz
            // then produces no lines.
            this.arrangement = this.companyData.AccountingArrangements.FirstOrDefault(a => a.Type == type && a.Name == name);
        }

        public void SetOkres(DateTime date)
        {
            // Null when the date falls in no financial year; Oblicz then works with zero months.
            this.year = this.periodRepository.ReadFinancialYearByDate(date);
        }

        public void Oblicz()
        {
            // Keeps only lines on the side in Strona, so Strona must be set before this call.
            this.lines = this.arrangement?.Lines.Where(l => l.Side == this.Strona).ToList() ?? new List<FinancialStatementLine>();
            this.current = -1;
            List<DateTime> months = this.year == null ? new List<DateTime>() : this.periodRepository.ReadMonthPeriodsForFinancialYear(this.year.Id);
            // Every line starts at zero for each month; a line with no accounts and no children
            // stays at zero.
            this.values = this.lines.Select(l => new double[months.Count]).ToArray();

            // Pozycje podrzędne leżą za nadrzędną, więc od końca każda jest policzona, zanim doda się do nadrzędnej
            int[] parents = this.Parents();
            for (int i = this.lines.Count - 1; i >= 0; i--)
            {
                FinancialStatementLine line = this.lines[i];
                if (line.Accounts.Any())
                {
                    this.values[i] = this.Balances(line, months);
                }

                int parent = parents[i];
                // A child with PozWTym equal to 1 is not added, and a parent with its own accounts
                // keeps its account balance instead of summing children; children at 40 and 60
                // under an account-less parent give it 100.
                if (parent >= 0 && line.PozWTym != 1 && !this.lines[parent].Accounts.Any())
                {
                    for (int m = 0; m < months.Count; m++)
                    {
                        this.values[parent][m] += this.values[i][m];
                    }
                }
            }
        }

        public bool Pierwsza(_BRWStrona strona)
        {
            this.current = -1;
            // The default side accepts any side; another side gives false and leaves the cursor
            // before the first line.
            return (strona == default || strona == this.Strona) && this.Kolejna();
        }

        /// <summary>
        /// Za ostatnią pozycją zostaje na niej, więc jej dane dalej można czytać
        /// </summary>
        public bool Kolejna()
        {
            if (this.stopped || this.current + 1 >= this.lines.Count)
            {
                return false;
            }

            this.current++;
            return true;
        }

        public double Wynik(int month)
        {
            // month indexes the year's months from 0; an index out of range throws
            // IndexOutOfRangeException.
            return this.values[this.current][month];
        }

        public void StopImmediately()
        {
            this.stopped = true;
        }

        #region Private Methods

        /// <summary>
        /// Indeks pozycji nadrzędnej każdej pozycji (-1 dla pozycji najwyższego poziomu)
        /// </summary>
        private int[] Parents()
        {
            // The stack holds the chain of open ancestors, and each line pops every entry at its
            // own level or deeper; lines at levels 1, 2, 3, 2 get parents -1, 0, 1, 0.
            var parents = new int[this.lines.Count];
            var open = new Stack<int>();
            for (int i = 0; i < this.lines.Count; i++)
            {
                while (open.Count > 0 && Level(this.lines[open.Peek()]) >= Level(this.lines[i]))
                {
                    open.Pop();
                }

                parents[i] = open.Count > 0 ? open.Peek() : -1;
                open.Push(i);
            }

            return parents;
        }

        private static int Level(FinancialStatementLine line)
        {
            // Counts leading positive positions and stops at the first zero: PozABC 2, PozIVX 1,
            // Poz123 0 and Poz4 5 give level 2.
            return new[] { line.PozABC, line.PozIVX, line.Poz123, line.Poz4, line.Poz5 }.TakeWhile(p => p > 0).Count();
        }

        /// <summary>
        /// Salda kont pozycji na koniec każdego miesiąca: z bilansu otwarcia roku i zapisów do końca miesiąca (z bufora tylko gdy ustawiono flagę)
        /// </summary>
        private double[] Balances(FinancialStatementLine line, List<DateTime> months)
        {
            // Without the flag, buffered records are left out of the balance.
            bool withBuffer = (this.Flagi & WithBufferFlag) != 0;
            // The year's opening balance is computed once and added to every month.
            decimal openingBalance = this.companyData.OpeningBalances.Where(b => b.YearId == this.year.Id && IsOnAccounts(b.Account, line)).Sum(b => b.DebitAmount - b.CreditAmount);
            var records = this.companyData.AccountingRecords.Where(r => r.YearId == this.year.Id && (withBuffer || !r.Buffer) && IsOnAccounts(r.Account, line)).ToList();
            return months.Select(month =>
            {
                // Balances are cumulative: each month includes every record of the year whose
                // period falls before the first day of the following month.
                decimal debitMinusCredit = openingBalance + records.Where(r => r.PeriodDate < month.AddMonths(1)).Sum(r => r.DebitAmount - r.CreditAmount);
                // Credit-balance lines flip the sign so that a credit excess shows as positive;
                // 100 debit and 250 credit give 150.
                return (double)(line.CreditBalance ? -debitMinusCredit : debitMinusCredit);
            }).ToArray();
        }

        private static bool IsOnAccounts(string account, FinancialStatementLine line)
        {
            // The account matches when it equals any of the line's accounts or is one of their
            // analytic accounts.
            return line.Accounts.Any(a => CompanyData.IsAccountOrAnalytic(account, a));
        }

        #endregion Private Methods
    }
}
