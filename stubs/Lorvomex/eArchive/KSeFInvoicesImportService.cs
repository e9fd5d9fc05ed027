// Stand-in for the maker's KSeF cloud import (Lorvomex.PL.Common.eArchive.API.Interfaces): the
// invoices and their state are kept in memory. An invoice is imported to the buffer unless its
// caller (a test, the example host) set an error for it; the processing calls fail with the
// fault their caller set.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.PL.Common.eArchive.API.Interfaces
{
    public interface IKSeFInvoicesImportService
    {
        bool IsInvoicesImportInProgress { get; }

        /// <summary>
        /// Imports the invoices to the buffer, reporting the progress (0-100); an invoice that can't be imported has an error in the result.
        /// </summary>
        Task<KSeFInvoicesImportResult> ImportInvoicesAsync(List<InvoiceToGet> invoices, KSeFInvoicesImportArgs args, CancellationToken cancellationToken, IProgress<int> progress);

        /// <summary>
        /// Marks the invoices imported to the buffer as being in the buffer.
        /// </summary>
        Task ProcessKseFInvoicesImportedToBufferAsync();

        /// <summary>
        /// Marks the invoice deleted from the buffer as no longer there.
        /// </summary>
        Task ProcessKseFInvoiceDeletedFromBufferAsync(Guid invoiceId);
    }

    public class KSeFInvoicesImportService : IKSeFInvoicesImportService
    {
        /// <summary>
        /// Why the cloud can't import an invoice, by its id.
        /// </summary>
        public Dictionary<Guid, string> Errors { get; } = new Dictionary<Guid, string>();

        /// <summary>
        /// Imported and not yet processed.
        /// </summary>
        public List<InvoiceToGet> Imported { get; } = new List<InvoiceToGet>();

        public List<InvoiceToGet> InBuffer { get; } = new List<InvoiceToGet>();

        /// <summary>
        /// The error the processing calls fail with; none when null.
        /// </summary>
        public Exception Fault { get; set; }

        public bool IsInvoicesImportInProgress { get; private set; }

        public Task<KSeFInvoicesImportResult> ImportInvoicesAsync(List<InvoiceToGet> invoices, KSeFInvoicesImportArgs args, CancellationToken cancellationToken, IProgress<int> progress)
        {
            this.IsInvoicesImportInProgress = true;
            try
            {
                var result = new KSeFInvoicesImportResult();
                for (int i = 0; i < invoices.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    this.Errors.TryGetValue(invoices[i].Id, out string error);
                    if (error == null)
                        this.Imported.Add(invoices[i]);
                    result.ImportResults.Add(new InvoiceImportResult { Error = error });
                    progress?.Report((i + 1) * 100 / invoices.Count);
                }

                return Task.FromResult(result);
            }
            finally
            {
                this.IsInvoicesImportInProgress = false;
            }
        }

        public Task ProcessKseFInvoicesImportedToBufferAsync() => this.Process(() =>
        {
            this.InBuffer.AddRange(this.Imported);
            this.Imported.Clear();
        });

        public Task ProcessKseFInvoiceDeletedFromBufferAsync(Guid invoiceId) => this.Process(() => this.InBuffer.RemoveAll(i => i.Id == invoiceId));

        /// <summary>
        /// Runs the processing in the background; it fails with the fault set when it was called.
        /// </summary>
        private Task Process(Action process)
        {
            Exception fault = this.Fault;
            return Task.Run(() =>
            {
                if (fault != null)
                    throw fault;
                lock (this.InBuffer)
                    process();
            });
        }
    }
}
