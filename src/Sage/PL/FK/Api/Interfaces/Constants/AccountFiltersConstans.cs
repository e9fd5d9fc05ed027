using System.Text.RegularExpressions;

namespace Sage.PL.FK.Api.Interfaces.Constants
{
    /// <summary>
    /// Stałe filtrów kont
    /// </summary>
    public static class AccountFiltersConstans
    {
        /// <summary>
        /// Dozwolony filtr konta: człony z cyfr, liter i znaków maski ('*', '?') rozdzielone '-', np. "201-1-*"
        /// </summary>
        public static readonly Regex AllowedFilterExpressionRegex = new Regex(@"^[0-9A-Za-z*?]+(-[0-9A-Za-z*?]+)*$");
    }
}
