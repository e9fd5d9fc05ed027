using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Parametry kartoteki dokumentów bez rozrachunków
    /// </summary>
    public class DocumentsWithoutSettlementParameters
    {
        public DateTime PeriodFrom { get; set; }

        public DateTime PeriodTo { get; set; }

        /// <summary>
        /// Skróty typów dokumentów po przecinku
        /// </summary>
        public string DocumentTypes { get; set; }

        /// <summary>
        /// Czy z dokumentami z bufora
        /// </summary>
        public bool WithBuffer { get; set; }
    }
}
