/*
 * Error texts for currency-rate lookups, exposed as static get-only properties so callers show or
 * compare them by name; each read returns the same fixed literal.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Resources
{
    /// <summary>
    /// Teksty warstwy aplikacji FK
    /// </summary>
    public static class Resources
    {
        public static string MultipleNbpCurrencyRatesErrorMessage => "Wiele kursów walut NBP dla danego dnia, popraw kursy lub wybierz inną opcję ustalania kursu.";

        public static string MissingNbpCurrencyRateErrorMessage => "Brak kursu NBP z danego dnia, pobierz kursy z NBP.";

        public static string MissingKsefDateForCurrencyRateErrorMessage => "Brak daty z KSeF, z której należy ustalić kurs waluty.";
    }
}
