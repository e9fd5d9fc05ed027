using Lorvomex.PL.Common.eArchive.API.DTO;

namespace Sage.PL.FK.Api.Interfaces.Args
{
    /// <summary>
    /// Parametry wprowadzenia faktur KSeF do bufora FK
    /// </summary>
    public class KSeFInvoicesFkImportArgs : KSeFInvoicesImportArgs
    {
        /// <summary>
        /// Czy faktury są księgowane wg wzorca wybranego dla całej partii
        /// </summary>
        public bool ImportInvoicesUsingTemplates { get; set; }

        /// <summary>
        /// Wybrany wzorzec księgowania
        /// </summary>
        public int BookingTemplateId { get; set; }

        /// <summary>
        /// Czy dokumenty dostają kontrahenta incydentalnego zamiast kontrahenta faktury
        /// </summary>
        public bool IsIncidentalContractor { get; set; }
    }
}
