using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki deklaracji
    /// </summary>
    public class DeclarationsCardIndexDTO
    {
        public int Id { get; set; }

        /// <summary>
        /// Nazwa wzoru deklaracji, np. "CIT-8"
        /// </summary>
        public string PatternDeclarationName { get; set; }

        /// <summary>
        /// Okres deklaracji, np. "2025-03"
        /// </summary>
        public string Period { get; set; }

        /// <summary>
        /// Pierwszy dzień okresu deklaracji; filtr okresu kartoteki zawęża wg niej
        /// </summary>
        public DateTime? PeriodDate { get; set; }
    }
}
