using System;

namespace Sage.PL.FK.Api.BusinessLayer.CardIndex
{
    /// <summary>
    /// Wspólne przekształcenia wartości parametrów funkcji SQL obrotów
    /// </summary>
    internal static class FunctionParametersPeriod
    {
        public static DateTime MonthBegin(DateTime date) => new DateTime(date.Year, date.Month, 1);

        public static DateTime MonthEnd(DateTime date) => new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));

        /// <summary>
        /// Pusta waluta oznacza wszystkie waluty
        /// </summary>
        public static string Currency(string currency) => string.IsNullOrEmpty(currency) ? "Wszystkie" : currency;
    }
}
