using System;

namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Rok obrachunkowy
    /// </summary>
    public class FinancialYear
    {
        public short Id { get; set; }

        /// <summary>
        /// Nazwa roku, np. "2024"
        /// </summary>
        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
