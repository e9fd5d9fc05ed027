using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium lat i okresów obrachunkowych
    /// </summary>
    public interface IPeriodRepository
    {
        /// <summary>
        /// Lata obrachunkowe (lista) od najstarszego
        /// </summary>
        IEnumerable<FinancialYear> ReadAllFinancialYears();

        /// <summary>
        /// Pierwsze dni miesięcy (okresów) roku obrachunkowego; brak gdy rok nie istnieje
        /// </summary>
        IEnumerable<DateTime> ReadFinancialPeriods(short yearId);

        /// <summary>
        /// Rok obrachunkowy o identyfikatorze, <c>null</c> gdy nie istnieje
        /// </summary>
        FinancialYear ReadFinancialYear(int yearId);

        /// <summary>
        /// Rok obrachunkowy, w którym leży data, <c>null</c> gdy żaden
        /// </summary>
        FinancialYear ReadFinancialYearByDate(DateTime date);

        /// <summary>
        /// Pierwszy i ostatni dzień roku obrachunkowego
        /// </summary>
        Tuple<DateTime, DateTime> ReadPeriodsBordersForYear(short yearId);

        /// <summary>
        /// Rok obrotowy, w którym leży okres (miesiąc roku kalendarzowego); <c>null</c> gdy żaden
        /// </summary>
        FinancialYear ReadYearForTerm(int year, int month);

        /// <summary>
        /// Okresy roku obrachunkowego, w których leżą dokumenty, jako "yyyy-MM" od najwcześniejszego
        /// </summary>
        List<string> ReadAllPeriodsForDocuments(int yearId);

        /// <summary>
        /// Bieżący rok obrachunkowy (wskazany w danych firmy albo ten, w którym leży data księgowania), <c>null</c> gdy żaden
        /// </summary>
        FinancialYear ReadCurrentFinancialYear();

        /// <summary>
        /// Pierwsze dni miesięcy roku obrachunkowego (lista)
        /// </summary>
        List<DateTime> ReadMonthPeriodsForFinancialYear(short yearId);
    }
}
