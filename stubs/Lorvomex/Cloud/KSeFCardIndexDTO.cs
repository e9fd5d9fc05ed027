// Stand-in for the maker's cloud (Lorvomex.Business.Cloud.Interfaces.DTO): a row of the KSeF invoices list.
using System;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.Business.Cloud.Interfaces.DTO
{
    public class KSeFCardIndexDTO
    {
        public Guid Id { get; set; }

        public InvoiceBoundEnumType InvoiceBoundEnum { get; set; }

        /// <summary>
        /// The tax number of the invoice's contractor.
        /// </summary>
        public string ContractorNip { get; set; }

        /// <summary>
        /// The booking template assigned to the contractor; null when none is.
        /// </summary>
        public int? TemplateId { get; set; }
    }
}
