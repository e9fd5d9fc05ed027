// Stand-in for the maker's KSeF e-archive (Lorvomex.PL.Common.eArchive.DTO): an invoice of the KSeF
// list to be brought into the program, with the side the company stands on.
using System;

namespace Lorvomex.PL.Common.eArchive.DTO
{
    /// <summary>
    /// The side of the invoice the company stands on.
    /// </summary>
    public enum InvoiceBoundEnumType
    {
        /// <summary>
        /// The seller: a sales invoice.
        /// </summary>
        FirstSubject,

        /// <summary>
        /// The buyer: a purchase invoice.
        /// </summary>
        SecondSubject,

        /// <summary>
        /// A third subject, named with the buyer's address.
        /// </summary>
        FirstSubjectWithSecondSubjectAddress
    }

    public class InvoiceToGet
    {
        public Guid Id { get; set; }

        public InvoiceBoundEnumType InvoiceBoundEnum { get; set; }

        /// <summary>
        /// The booking template assigned to the invoice's contractor; null when none is.
        /// </summary>
        public int? TemplateId { get; set; }
    }
}
