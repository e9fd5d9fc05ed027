using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Podzapytanie zaznaczenia siatki kartoteki: "SELECT Id FROM ...(parametry) WHERE Id IN (identyfikatory)"
    /// </summary>
    internal static class CardIndexSubquery
    {
        /// <summary>
        /// Identyfikatory wierszy wymienione w podzapytaniu
        /// </summary>
        public static HashSet<int> ReadIds(string subquery)
        {
            var list = Regex.Match(subquery ?? string.Empty, @"\bIN\s*\(([^)]*)\)\s*$", RegexOptions.IgnoreCase).Groups[1].Value;
            return new HashSet<int>(list.Split(',').Select(id => id.Trim()).Where(id => id.Length > 0).Select(int.Parse));
        }
    }
}
