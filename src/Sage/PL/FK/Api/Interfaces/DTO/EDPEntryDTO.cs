/*
 * Mutable record of one EDP entry for saving. It holds the period, the amounts, category,
 * declaration and field, and status. It also holds the account, the source document and
 * settlement, the contractor data and the related dates.
 */
using System;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// Wpis EDP do zapisu
    /// </summary>
    public class EDPEntryDTO
    {
        /// <summary>
        /// Identyfikator wpisu; 0 - nowy wpis
        /// </summary>
        public int Id { get; set; }

        public DateTime? PeriodDate { get; set; }

        /// <summary>
        /// Amount is a plain double and defaults to 0, while AutomaticallyCalculatedAmount is
        /// nullable, so an entry can lack a calculated amount but always carries an entered one.
        /// </summary>
        public double Amount { get; set; }

        public double? AutomaticallyCalculatedAmount { get; set; }

        /// <summary>
        /// Nullable, so null leaves the category unset rather than defaulting to a category value.
        /// </summary>
        public EDPCategory? CategoryId { get; set; }

        /// <summary>
        /// Wzór deklaracji; 0 - brak
        /// </summary>
        public int DeclarationId { get; set; }

        public int? DeclarationField { get; set; }

        public EDPStatus StatusId { get; set; }

        public string Account { get; set; }

        public string Description { get; set; }

        public short? YearId { get; set; }

        public int? DocumentId { get; set; }

        /// <summary>
        /// Zapis księgowy, z którego powstał wpis
        /// </summary>
        public int? IdForSettlement { get; set; }

        public DateTime? OperationDate { get; set; }

        public DateTime? CreationDate { get; set; }

        public string DocumentNumber { get; set; }

        /// <summary>
        /// Non-nullable, so it stays 0 unless the caller sets it.
        /// </summary>
        public int UserId { get; set; }

        public int? SettlementId { get; set; }

        public DateTime? DocumentDate { get; set; }

        public int? ContractorId { get; set; }

        public string ContractorName { get; set; }

        public string ContractorNIP { get; set; }

        public DateTime? DeadlinePaymentDate { get; set; }

        public DateTime? DateOfSettlementOrDisposal { get; set; }

        public byte? SettledAfterAccYear { get; set; }

        public string AttrJpkV7Doc { get; set; }
    }
}
