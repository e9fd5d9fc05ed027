using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Układ sprawozdania finansowego z pozycjami (dane firmy)
    /// </summary>
    public class AccountingArrangement
    {
        public string Name { get; set; }

        public AccountingArrangementType Type { get; set; }

        /// <summary>
        /// Pozycje w kolejności wydruku: pozycja nadrzędna przed podrzędnymi
        /// </summary>
        public List<FinancialStatementLine> Lines { get; set; } = new List<FinancialStatementLine>();
    }
}
