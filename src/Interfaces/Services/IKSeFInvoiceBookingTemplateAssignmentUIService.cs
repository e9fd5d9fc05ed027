using System.Collections.Generic;
using Lorvomex.Business.Cloud.Interfaces.DTO;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Przypisanie wzorca księgowania kontrahentom faktur KSeF
    /// </summary>
    public interface IKSeFInvoiceBookingTemplateAssignmentUIService
    {
        /// <summary>
        /// Sprawdza faktury, pyta o wzorzec i przypisuje go kontrahentom faktur
        /// </summary>
        void SaveSelectedTemplateForInvoices(IList<KSeFCardIndexDTO> invoices);
    }
}
