// Stand-in for the maker's KSeF e-archive (Lorvomex.PL.Common.eArchive.API.DTO): the arguments and
// results of an import of KSeF invoices.
using System.Collections.Generic;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class KSeFInvoicesImportArgs
    {
        /// <summary>
        /// Whether the list's selection is cleared after the import.
        /// </summary>
        public bool ClearSelectedInvoicesAfterImport { get; set; } = true;
    }

    public class InvoiceImportResult
    {
        /// <summary>
        /// Why the invoice was not imported; empty when it was.
        /// </summary>
        public string Error { get; set; }
    }

    public class KSeFInvoicesImportResult
    {
        public List<InvoiceImportResult> ImportResults { get; } = new List<InvoiceImportResult>();
    }
}
