/*
 * Carries one row of the EDP entries card index as a flat, settable record with no logic of its
 * own. A row holds the entry's amounts, category, target declaration field and status, plus
 * details of the linked document, settlement and contractor. Most links are nullable, so any of
 * them may be absent and must be null-checked before use.
 */
using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki wpisów EDP
    /// </summary>
    public class EDPEntryCardIndexDTO
    {
        public int Id { get; set; }

        public DateTime? PeriodDate { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Kept as a nullable double while Amount is decimal, so comparing or adding the two needs
        /// an explicit conversion.
        /// </summary>
        public double? AutomaticallyCalculatedAmount { get; set; }

        public int? CategoryId { get; set; }

        public int? DeclarationId { get; set; }

        public int? DeclarationField { get; set; }

        public string Status { get; set; }

        public int StatusId { get; set; }

        public string Account { get; set; }

        public string Description { get; set; }

        public short? YearId { get; set; }

        public int? IdForSettlement { get; set; }

        public DateTime? OperationDate { get; set; }

        public DateTime? CreationDate { get; set; }

        public string DocumentNumber { get; set; }

        public string LoginName { get; set; }

        public int? SettlementId { get; set; }

        public int? DocumentId { get; set; }

        public DateTime? DocumentDate { get; set; }

        public int? ContractorId { get; set; }

        public string ContractorName { get; set; }

        public string ContractorNIP { get; set; }

        public DateTime? DeadlinePaymentDate { get; set; }

        public DateTime? DateOfSettlementOrDisposal { get; set; }

        /// <summary>
        /// The byte-backed SettledAfterAccYearType enum (0 none, 1 during, 2 after the year) casts
        /// to and from this value.
        /// </summary>
        public byte? SettledAfterAccYear { get; set; }

        public string AttrJpkV7Doc { get; set; }
    }
}
