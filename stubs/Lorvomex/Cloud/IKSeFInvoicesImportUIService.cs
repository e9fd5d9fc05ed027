// Stand-in for the maker's cloud view layer (Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services):
// what the KSeF invoices list asks of a module that imports invoices.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services
{
    public interface IKSeFInvoicesImportUIService
    {
        bool IsInvoicesImportInProgress { get; }

        Task ImportKsefInvoicesAsync(List<InvoiceToGet> invoices, KSeFInvoicesImportArgs args);

        void ProcessKseFInvoicesImportedToBuffer();

        void ProcessKseFInvoiceDeletedFromBuffer(Guid invoiceId);

        void ProcessBookingTemplateDeleted(int templateId);
    }
}
