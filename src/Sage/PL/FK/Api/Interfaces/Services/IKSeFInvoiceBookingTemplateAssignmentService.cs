using System.Collections.Generic;
using Lorvomex.Business.Cloud.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Przypisanie wzorca księgowania kontrahentom faktur KSeF
    /// </summary>
    public interface IKSeFInvoiceBookingTemplateAssignmentService
    {
        /// <summary>
        /// Błędy, przez które fakturom nie można przypisać wzorca; pusta lista, gdy można
        /// </summary>
        List<string> ValidateInvoices(IList<KSeFCardIndexDTO> invoices);

        /// <summary>
        /// Błędy wybranego wzorca (0 - brak wzorca); pusta lista, gdy można go przypisać
        /// </summary>
        List<string> ValidateTemplate(int? templateId, IList<KSeFCardIndexDTO> invoices);

        /// <summary>
        /// Przypisuje wzorzec kontrahentom faktur; 0 usuwa przypisanie
        /// </summary>
        void AssignBookingTemplate(IList<KSeFCardIndexDTO> invoices, int templateId);
    }
}
