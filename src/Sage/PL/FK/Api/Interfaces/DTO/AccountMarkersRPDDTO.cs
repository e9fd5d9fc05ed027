/*
 * Carries one RPD position's markers and amounts for a financial year: symbol, field, description,
 * PD markers, calculated, correction and final amounts, and a note with its importance flag.
 */
namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// Znaczniki pozycji RPD zapisywane dla roku obrotowego
    /// </summary>
    public class AccountMarkersRPDDTO
    {
        public short YearId { get; set; }

        public string Symbol { get; set; }

        public string Field { get; set; }

        public string Description { get; set; }

        public bool IsMain { get; set; }

        public string JpkMarkerPD { get; set; }

        public string JpkMarkerPDPB { get; set; }

        /// <summary>
        /// The three amounts are nullable, so a missing amount is kept apart from a zero amount.
        /// </summary>
        public decimal? CalculatedAmount { get; set; }

        public decimal? CorrectionAmount { get; set; }

        public decimal? FinalAmount { get; set; }

        public string Note { get; set; }

        public bool IsImportantNote { get; set; }
    }
}
