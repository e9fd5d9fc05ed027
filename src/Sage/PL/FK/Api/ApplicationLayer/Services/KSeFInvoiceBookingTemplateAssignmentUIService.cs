/*
 * Lets the user pick one booking template for a batch of KSeF invoice records and passes the
 * choice to the assignment service. SaveSelectedTemplateForInvoices first validates the invoices.
 * It then builds the template list for the first invoice's kind, stores it in the memory elements
 * repository and shows a metadata-driven OK/Cancel popup. The returned shortcut is mapped back to
 * a template, which is validated against the invoices and then assigned. A non-empty error list is
 * shown in an error dialog and stops the flow, and cancelling the popup assigns nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Enums;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Helpers;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Metadata;
using Sage.PL.Common.Controls;
using static Sage.PL.Common.Controls.DynamicDialogs.Extensions.DynamicDialogProviderExtensions;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using System.Xml.Linq;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class KSeFInvoiceBookingTemplateAssignmentUIService : IKSeFInvoiceBookingTemplateAssignmentUIService
    {
        private readonly IXmlCreationService _xmlCreationService;
        private readonly IDataToValuesService _dataToValuesService;
        private readonly IPopupUIService _popupUIService;
        private readonly IMemoryElementsRepository _memoryElementsRepository;
        private readonly IBookingTemplateRepository _bookingTemplateRepository;
        private readonly IDocumentDefinitionRepository _documentDefinitionRepository;
        private readonly IDateProvider _dateProvider;
        private readonly IKSeFInvoiceBookingTemplateAssignmentService _ksefInvoiceBookingTemplateAssignmentService;
        private readonly App.Interfaces.IApplicationInfo _applicationInfo;
        private readonly IDynamicDialogProvider _dialogProvider;
        /// <summary>
        /// Pattern sets chosen in LoadBookingTemplates: second-subject invoices get the FZ group,
        /// and every other kind, including null, gets the PS/FS group.
        /// </summary>
        private readonly DocumentPattern[] _internalInvoicesDocumentsTypes;
        private readonly DocumentPattern[] _externalInvoicesDocumentsTypes;
        private readonly IMarkerRepository _markerRepository;
        /// <summary>
        /// Used both as the popup title and as the error dialog title.
        /// </summary>
        private const string WindowTitle = "Przypisz wzorzec";

        public KSeFInvoiceBookingTemplateAssignmentUIService(IXmlCreationService xmlCreationService, IDataToValuesService dataToValuesService, IPopupUIService popupUIService,
            IMemoryElementsRepository memoryElementsRepository, IBookingTemplateRepository bookingTemplateRepository, IDocumentDefinitionRepository documentDefinitionRepository,
            IDateProvider dateProvider, IKSeFInvoiceBookingTemplateAssignmentService ksefInvoiceBookingTemplateAssignmentService, App.Interfaces.IApplicationInfo applicationInfo,
            IDynamicDialogProvider dialogProvider, IMarkerRepository markerRepository)
        {
            _xmlCreationService = xmlCreationService;
            _dataToValuesService = dataToValuesService;
            _popupUIService = popupUIService;
            _memoryElementsRepository = memoryElementsRepository;
            _bookingTemplateRepository = bookingTemplateRepository;
            _documentDefinitionRepository = documentDefinitionRepository;
            _dateProvider = dateProvider;
            _ksefInvoiceBookingTemplateAssignmentService = ksefInvoiceBookingTemplateAssignmentService;
            _applicationInfo = applicationInfo;
            _dialogProvider = dialogProvider;
            _internalInvoicesDocumentsTypes = new[] { DocumentPattern.PS, DocumentPattern.FS, DocumentPattern.FSk, DocumentPattern.FSp, DocumentPattern.FSzw };
            _externalInvoicesDocumentsTypes = new[] { DocumentPattern.FZ, DocumentPattern.FZk, DocumentPattern.FZp, DocumentPattern.FZs, DocumentPattern.FZsw, DocumentPattern.FZzw };
            _markerRepository = markerRepository;
        }

        public void SaveSelectedTemplateForInvoices(IList<KSeFCardIndexDTO> invoices)
        {
            var errors = new List<string>();
            errors = _ksefInvoiceBookingTemplateAssignmentService.ValidateInvoices(invoices);

            if (errors.Any())
            {
                ShowErrorMessage(errors);
                return;
            }

            // The first invoice's kind alone decides which templates are offered to the whole
            // batch.
            var invoiceBoundEnumType = invoices.FirstOrDefault().GetKind();
            var selectedItem = ShowKSeFBookingTemplateAssignmentDialog(invoiceBoundEnumType, invoices.Count);
            // Null here means Cancel, or OK with a shortcut that matched no loaded element.
            if (selectedItem == null)
            {
                return;
            }

            // The chosen element may be the placeholder entry with Id 0; its Id goes to
            // ValidateTemplate like any other.
            errors = _ksefInvoiceBookingTemplateAssignmentService.ValidateTemplate(selectedItem?.Id, invoices);
            if (errors.Any())
            {
                ShowErrorMessage(errors);
                return;
            }

            // Reached only after both validations return empty lists.
            _ksefInvoiceBookingTemplateAssignmentService.AssignBookingTemplate(invoices, selectedItem.Id);
        }

        /// <summary>
        /// Loads the templates, stores them and then fills the dialog's initial data (message type,
        /// help link, selection count) via XPath. After the popup is shown, the SelectedTemplate
        /// value is read back and matched to one of the loaded elements.
        /// </summary>
        private DictionaryElement ShowKSeFBookingTemplateAssignmentDialog(InvoiceBoundEnumType? invoiceBoundEnumType, int invoicesCount)
        {
            var bookingTemplates = LoadBookingTemplates(invoiceBoundEnumType);
            // Stored under a fixed name before the popup is built, so each opening works with the
            // list for the current invoice kind.
            _memoryElementsRepository.CreateOrUpdateDictionary("BookingTemplatesDictionary",
                bookingTemplates);

            string subFormPath = XPathExtensions.JoinWithRoot("KSeFBookingTemplateAssignmentDialog");
            string dataMetadata = MetadataResources.KSeFBookingTemplateAssignmentDialogDataMetadata;
            // The help link depends on the product line: one value for Comercial and another for
            // every other line.
            string websiteAddress = _applicationInfo.ProductLine == Common.Interfaces.KindOfProductLine.Comercial ? @"https://help.example/Help/s50/fk50c/-/130650" : @"https://help.example/Help/fk/ERP/-/130650";
            var initialData = _xmlCreationService.GetInitialDataFromXml(dataMetadata);
            _dataToValuesService.SetValueByXPath(initialData, XPathExtensions.JoinWithRoot("KSeFBookingTemplateAssignmentDialog", "MessageType"), Common.Interfaces.MessageType.Question.ToString());
            _dataToValuesService.SetValueByXPath(initialData, XPathExtensions.JoinWithRoot("KSeFBookingTemplateAssignmentDialog", "Website"), websiteAddress);
            // For three invoices this field holds the prefix followed by "3".
            _dataToValuesService.SetValueByXPath(initialData, XPathExtensions.JoinWithRoot("KSeFBookingTemplateAssignmentDialog", "InvoicesCount"), "Wybrano: " + invoicesCount.ToString());
            string uiMetadata = MetadataResources.KSeFBookingTemplateAssignmentDialogUIMetadata;

            // The operations map is empty, so this popup registers no custom data operations.
            var popupArgs = new PopupServiceArgs
            {
                DataMetadata = dataMetadata,
                UiMetadata = uiMetadata,
                InitialData = initialData.ToString(),
                PossibleButtons = Common.Interfaces.PossibleResults.OkCancel,
                DataOperationsService = new DelegatesToDataOperationsService(
                    new Dictionary<DataOperation, Func<ExecuteOperationArgs, OperationResult>>()),
                DisableUIMetadataCache = true
            };

            // Fixed 420 by 150 size with the message-box layout.
            var presentationArgs = new PopupServicePresentationArgs
            {
                Title = WindowTitle,
                Width = 420,
                Height = 150,
                LayoutType = App.Interfaces.Enums.WindowLayoutType.MessageBoxWindow
            };

            var result = _popupUIService.Show(popupArgs, presentationArgs);

            DictionaryElement resultValue = null;
            // Only Ok produces a value; Cancel and any other result leave resultValue null.
            switch (result.OperationResult)
            {
                case Common.Interfaces.MessageResult.Ok:
                    string path = XPathExtensions.Join(subFormPath, "SelectedTemplate");
                    // The popup returns a shortcut, which for real templates is the Id as text and
                    // for the placeholder is its literal text.
                    var selectedValue = (string)_dataToValuesService.GetValueByXPath(result.ResultData, path, typeof(string));
                    // The match is an exact string comparison against the elements built in
                    // LoadBookingTemplates.
                    resultValue = bookingTemplates.FirstOrDefault(x => x.Shortcut == selectedValue);
                    break;

                case Common.Interfaces.MessageResult.Cancel:
                    break;
            }

            return resultValue;
        }

        /// <summary>
        /// A null list is skipped; otherwise every message is passed to the dialog at once.
        /// </summary>
        private void ShowErrorMessage(List<string> erorrs)
        {
            if (erorrs == null)
                return;
            _dialogProvider.ShowErrorDialog(WindowTitle, erorrs.ToArray());
        }

        private List<DictionaryElement> LoadBookingTemplates(InvoiceBoundEnumType? invoiceBoundEnumType)
        {
            // All markers are read once per load so that each template's marker name can be looked
            // up in memory.
            var markers = _markerRepository.ReadAllDocumentMarkers();
            var currentYearId = _dateProvider.GetCurrentYearId();
            var documentsTypes = invoiceBoundEnumType == InvoiceBoundEnumType.SecondSubject ? _externalInvoicesDocumentsTypes : _internalInvoicesDocumentsTypes;
            IEnumerable<BookingTemplateShortDTO> allBookingTemplates = _bookingTemplateRepository.ReadTemplatesShort(currentYearId, true, false);
            IList<DocumentDefinitionDTO> activeDocumentDefinitions = _documentDefinitionRepository.ReadActiveDocumentDefinitions(currentYearId);

            // A template is kept only if its pattern is in the chosen set and an active document
            // definition for the current year has the same shortcut and pattern. For example, an
            // FS template whose document type has no active definition is dropped.
            var result = allBookingTemplates
                .Where(x => documentsTypes.Any(y => y == x.Pattern) && activeDocumentDefinitions.Any(d => d.DocumentShortcut == x.DocumentType && d.DocumentPattern == x.Pattern))
                .Select(template =>
                {
                    var item = new DictionaryElement();
                    item.Id = template.Id;
                    // Shortcut carries the Id as text, which is the value the dialog hands back
                    // for the lookup after OK.
                    item.Shortcut = template.Id.ToString();
                    item.Title = template.DocumentType;
                    item.Description = template.Description;
                    // The display name is the template's Name when that is non-empty; otherwise it
                    // is the document type and description joined by a space, e.g. "FS" and
                    // "Sales" give "FS Sales".
                    item.AccountNo = string.IsNullOrEmpty(template.Name) ? template.DocumentType + " " + template.Description : template.Name;
                    // MarkerName is filled only when Marker parses as an int and a marker with
                    // that Id exists; otherwise it is null, while MarkerId keeps the raw text.
                    item.ExtendedAttributes = new ExAttribute[]{
                        new ExAttribute { Name = "MarkerId", Value = template.Marker },
                        new ExAttribute { Name = "MarkerName", Value = int.TryParse(template.Marker, out var markerId) ? markers.FirstOrDefault(m => m.Id == markerId)?.Name : null}
                    };
                    return item;
                }).ToList();
            // The placeholder is always placed first, with Id 0. Choosing it returns an element
            // rather than null, so the flow continues to ValidateTemplate.
            result.Insert(0, new DictionaryElement() { DictionaryId = 0, Id = 0, Shortcut = "Brak wzorca", Title = "Brak wzorca", Description = "Brak wzorca", AccountNo = "Brak wzorca" });
            return result;
        }
    }
}
