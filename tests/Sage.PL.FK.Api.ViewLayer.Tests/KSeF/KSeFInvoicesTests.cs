/*
 * Tests bringing KSeF invoices into the buffer through booking templates, and assigning templates
 * to contractors, using services resolved from TestHost's container. The dialog provider records
 * the dialogs shown and returns a scripted answer. The popup service returns scripted answers and
 * XML data, and the import service records imported and buffered invoices, per-invoice errors and
 * a fault to throw. The templates offered to the popup are read from the memory elements
 * repository. The company data stays in a field so that tests can change it after the host starts
 * and read the contractor assignments it stores. Follow-up calls that finish later are awaited
 * with TestHost.Eventually after a SynchronizationContext is installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.Exceptions;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO;
using Prism.Ioc;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Xunit;
using static Lorvomex.PL.Common.eArchive.DTO.InvoiceBoundEnumType;

namespace Sage.PL.FK.Api.ViewLayer.Tests.KSeF
{
    public class KSeFInvoicesTests
    {
        /// <summary>
        /// The field initializer runs before the constructor, so the host is started over this same
        /// instance that the tests later change and read.
        /// </summary>
        private readonly CompanyData data = Data();
        private readonly IContainerProvider host;

        public KSeFInvoicesTests()
        {
            this.host = TestHost.Start(this.data);
        }

        /// <summary>
        /// The casts expose what the container's implementations recorded; they fail if other
        /// implementations are registered.
        /// </summary>
        private DynamicDialogProvider Dialogs => (DynamicDialogProvider)this.host.Resolve<IDynamicDialogProvider>();

        private PopupUIService Popup => (PopupUIService)this.host.Resolve<IPopupUIService>();

        private KSeFInvoicesImportService Cloud => (KSeFInvoicesImportService)this.host.Resolve<IKSeFInvoicesImportService>();

        /// <summary>
        /// This list is filled by the services with the templates they offer before the popup is
        /// shown.
        /// </summary>
        private List<DictionaryElement> Offered => ((MemoryElementsRepository)this.host.Resolve<IMemoryElementsRepository>()).Dictionaries["BookingTemplatesDictionary"];

        /// <summary>
        /// Purchase templates 1 and 2 and sales template 3 have active definitions; 4 (FZK) has an inactive one, 5 is inactive.
        /// </summary>
        private static CompanyData Data()
        {
            var data = TestHost.Data();
            // The marker is kept as the marker id in text form, "1" or "2", matching the ids of
            // DocumentMarkers below.
            BookingTemplateShortDTO Template(int id, string type, DocumentPattern pattern, string name, string marker, bool active = true) =>
                new BookingTemplateShortDTO { Id = id, YearId = 2, DocumentType = type, Pattern = pattern, Name = name, Description = "Opis " + id, Marker = marker, Active = active };
            data.BookingTemplates = new List<BookingTemplateShortDTO>
            {
                Template(1, "FZ", DocumentPattern.FZ, "", "1"), Template(2, "FZ", DocumentPattern.FZ, "Usługi obce", "2"), Template(3, "FS", DocumentPattern.FS, "Sprzedaż", "1"),
                Template(4, "FZK", DocumentPattern.FZk, "Korekta", "1"), Template(5, "FZ", DocumentPattern.FZ, "Stary", "1", false)
            };
            data.DocumentDefinitions = new List<DocumentDefinitionDTO>
            {
                new DocumentDefinitionDTO { Id = 1, YearId = 2, DocumentShortcut = "FZ", DocumentPattern = DocumentPattern.FZ },
                new DocumentDefinitionDTO { Id = 2, YearId = 2, DocumentShortcut = "FS", DocumentPattern = DocumentPattern.FS },
                new DocumentDefinitionDTO { Id = 3, YearId = 2, DocumentShortcut = "FZK", DocumentPattern = DocumentPattern.FZk, Active = false }
            };
            data.DocumentMarkers = new List<Marker> { new Marker { Id = 1, Name = "Towary" }, new Marker { Id = 2, Name = "Usługi" } };
            return data;
        }

        /// <summary>
        /// Each invoice gets a new Guid, so cloud errors can be keyed to a single invoice.
        /// </summary>
        private static InvoiceToGet Invoice(int? templateId, InvoiceBoundEnumType side = SecondSubject) => new InvoiceToGet { Id = Guid.NewGuid(), TemplateId = templateId, InvoiceBoundEnum = side };

        private static KSeFCardIndexDTO Row(string nip, InvoiceBoundEnumType side = SecondSubject) => new KSeFCardIndexDTO { Id = Guid.NewGuid(), ContractorNip = nip, InvoiceBoundEnum = side };

        private async Task<KSeFInvoicesFkImportArgs> Import(params InvoiceToGet[] invoices)
        {
            // The args object is returned so tests can read what the service wrote into it.
            var args = new KSeFInvoicesFkImportArgs { ImportInvoicesUsingTemplates = true };
            await this.host.Resolve<IKSeFInvoicesImportUIService>().ImportKsefInvoicesAsync(invoices.ToList(), args);
            return args;
        }

        [Fact]
        public async Task ImportsToTheBufferWithTheChosenTemplate()
        {
            var invoices = new[] { Invoice(1), Invoice(2), Invoice(2) };
            // Invoices 2 and 3 fail in the cloud with a currency rate error and a template
            // mismatch, so only the first is imported.
            this.Cloud.Errors[invoices[1].Id] = ApplicationLayer.Resources.Resources.MultipleNbpCurrencyRatesErrorMessage;
            this.Cloud.Errors[invoices[2].Id] = "Wzorzec nie pasuje do faktury.";
            this.Popup.Answer = MessageResult.Accept;
            // Template 2 and contractor type 2 come back in the popup's XML; type 2 shows in the
            // args as an incidental contractor.
            this.Popup.AnswerData = "<KSeFBookingTemplateChooseDialog><SelectedTemplate>2</SelectedTemplate><ContractorType>2</ContractorType></KSeFBookingTemplateChooseDialog>";

            var args = await this.Import(invoices);

            Assert.Equal((2, true), (args.BookingTemplateId, args.IsIncidentalContractor));
            Assert.Equal(new[] { invoices[0] }, this.Cloud.Imported);
            // Template 1 has an empty name, so it is offered as type plus description. Template 3
            // is for sales, 4 has an inactive definition and 5 is inactive, so none of them is
            // offered.
            Assert.Equal(new[] { "FZ Opis 1", "Usługi obce" }, this.Offered.Select(t => t.AccountNo));
            // The extended attributes carry the marker id and the marker's name.
            Assert.Equal(new[] { "2", "Usługi" }, this.Offered[1].ExtendedAttributes.Select(a => a.Value));
            Assert.Contains("<InvoicesCount>Wybrano: 3</InvoicesCount>", this.Popup.LastArgs.InitialData);
            var progress = this.Dialogs.Shown[0];
            Assert.Equal((false, "Anuluj"), (progress.IsModal, progress.Buttons.Single().Text));
            // Progress is reported per invoice as a whole percentage: 1/3 gives 33, 2/3 gives 66,
            // and the last gives 100.
            Assert.Equal(new[] { 33, 66, 100 }, progress.Progress);
            // The summary counts each kind of failure; only the text before " i " is compared.
            Assert.Equal(new[] { "Dla 1 faktury wybrano niepasujący wzorzec", "Dla 1 faktury wystąpił problem z kursami walut" }, this.Dialogs.Shown[1].Texts.Select(t => t.Substring(0, t.IndexOf(" i "))));
        }

        [Fact]
        public async Task ChecksBeforeTheImport()
        {
            await this.Import(Invoice(null));
            // With no invoice having a template, the import is refused with a single message.
            Assert.StartsWith("Nie można wprowadzić faktur do bufora, ponieważ nie mają przypisanego wzorca.", this.Dialogs.Shown.Single().Texts.Single());

            this.Dialogs.Answer = "Cancel";
            // Cancel on the warning about one invoice without a template stops before the template
            // popup.
            await this.Import(Invoice(1), Invoice(null));
            Assert.Contains("bez przypisanego wzorca: 1.", this.Dialogs.Shown[1].Texts.First());
            Assert.Null(this.Popup.LastArgs);

            this.Dialogs.Answer = "OK";
            // Confirming the warning skips the invoice without a template. What remains is a
            // third-subject invoice, which is refused and leaves the selection in place.
            Assert.False((await this.Import(Invoice(null), Invoice(1, FirstSubjectWithSecondSubjectAddress))).ClearSelectedInvoicesAfterImport);
            Assert.Equal(Properties.Resources.CantEnterThirdSubjectInvoicesToBuffer, this.Dialogs.Shown.Last().Texts.Single());

            // Mixing a purchase template with a FirstSubject sales invoice is refused, and again
            // the popup is not shown.
            Assert.False((await this.Import(Invoice(1), Invoice(3, FirstSubject))).ClearSelectedInvoicesAfterImport);
            Assert.StartsWith("Nie można wprowadzić do bufora jednocześnie faktur zakupowych i sprzedażowych.", this.Dialogs.Shown.Last().Texts.Single());
            Assert.Null(this.Popup.LastArgs);

            // For sales invoices only the sales template is offered; the popup answer is not set
            // here, so nothing is imported.
            await this.Import(Invoice(3, FirstSubject));
            Assert.Equal(new[] { "Sprzedaż" }, this.Offered.Select(t => t.AccountNo));
            Assert.Empty(this.Cloud.Imported);
        }

        [Fact]
        public async Task ATemplateWithoutAMarkerIsOfferedForTheImportAndTheAssignment()
        {
            // Template 1 loses its marker after the host has started, since the services read the
            // shared data.
            this.data.BookingTemplates[0].Marker = null;

            await this.Import(Invoice(1));
            Assert.Equal(new[] { "1", "2" }, this.Offered.Select(t => t.Shortcut));

            this.host.Resolve<IKSeFInvoiceBookingTemplateAssignmentUIService>().SaveSelectedTemplateForInvoices(new List<KSeFCardIndexDTO> { Row("111") });
            // The assignment dictionary begins with a "Brak wzorca" entry that clears an
            // assignment.
            Assert.Equal(new[] { "Brak wzorca", "1", "2" }, this.Offered.Select(t => t.Shortcut));
        }

        [Fact]
        public void FollowUpCallsReportTheCloudsFaults()
        {
            // With the base SynchronizationContext, posted callbacks run on the thread pool, so
            // the test polls for their results.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var service = this.host.Resolve<IKSeFInvoicesImportUIService>();
            var invoice = Invoice(1);
            this.Cloud.Imported.Add(invoice);

            service.ProcessKseFInvoicesImportedToBuffer();
            // Invoices recorded as imported are moved into the buffer.
            TestHost.Eventually(() => this.Cloud.InBuffer.Count, c => c == 1);
            Assert.Same(invoice, this.Cloud.InBuffer.Single());

            // The configuration fault adds no dialog: the one dialog shown carries the second
            // fault's message.
            this.Cloud.Fault = new BadConfigurationException("Brak konfiguracji");
            service.ProcessKseFInvoiceDeletedFromBuffer(invoice.Id);
            ((ClientConfig)this.host.Resolve<IClientConfig>()).CompanyNip = "5260250274";
            this.Cloud.Fault = new EArchiveException("Usługa chwilowo niedostępna", true);
            service.ProcessKseFInvoiceDeletedFromBuffer(invoice.Id);

            TestHost.Eventually(() => this.Dialogs.Shown.Count, c => c > 0);
            var error = this.Dialogs.Shown.Single();
            Assert.Equal("Usuwanie z bufora", error.Title);
            Assert.EndsWith("Usługa chwilowo niedostępna", error.Texts.First());
            Assert.StartsWith("NIP firmy: 5260250274", error.Texts.Last());
            // Both deletions fail, so the invoice stays in the buffer.
            Assert.Single(this.Cloud.InBuffer);
        }

        [Fact]
        public void AssignsTheChosenTemplateToTheInvoicesContractors()
        {
            var service = this.host.Resolve<IKSeFInvoiceBookingTemplateAssignmentUIService>();
            var invoices = new List<KSeFCardIndexDTO> { Row("111"), Row("222") };
            this.Popup.Answer = MessageResult.Ok;
            this.Popup.AnswerData = "<KSeFBookingTemplateAssignmentDialog><SelectedTemplate>2</SelectedTemplate></KSeFBookingTemplateAssignmentDialog>";

            service.SaveSelectedTemplateForInvoices(invoices);

            Assert.Equal(new[] { "Brak wzorca", "1", "2" }, this.Offered.Select(t => t.Shortcut));
            // The chosen template is also written back into each row.
            Assert.Equal(new int?[] { 2, 2 }, invoices.Select(i => i.TemplateId));
            this.Popup.AnswerData = "<KSeFBookingTemplateAssignmentDialog><SelectedTemplate>Brak wzorca</SelectedTemplate></KSeFBookingTemplateAssignmentDialog>";
            // Choosing "Brak wzorca" for the first row removes the assignment of its contractor
            // 111 and keeps 222.
            service.SaveSelectedTemplateForInvoices(invoices.Take(1).ToList());
            Assert.Equal(new[] { "222" }, this.data.ContractorBookingTemplates.Keys);

            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // Deleting template 2 later clears every contractor assignment that still points to
            // it.
            this.host.Resolve<IKSeFInvoicesImportUIService>().ProcessBookingTemplateDeleted(2);
            Assert.Equal(0, TestHost.Eventually(() => this.data.ContractorBookingTemplates.Count, c => c == 0));
        }

        [Fact]
        public void AssignmentStopsAtInvalidInvoices()
        {
            var service = this.host.Resolve<IKSeFInvoiceBookingTemplateAssignmentUIService>();

            // Both checks run before any popup: a mix of sides and a row without a tax number give
            // two messages in one dialog.
            service.SaveSelectedTemplateForInvoices(new List<KSeFCardIndexDTO> { Row("111"), Row(null, FirstSubject) });

            var errors = this.Dialogs.Shown.Single();
            Assert.Equal("Przypisz wzorzec", errors.Title);
            Assert.Equal(new[] { "Nie można przypisać jednego wzorca fakturom zakupowym i sprzedażowym. Wybierz dokumenty tego samego rodzaju.", "Nie można przypisać wzorca fakturom bez NIP kontrahenta." }, errors.Texts);
            Assert.Null(this.Popup.LastArgs);
        }
    }
}
