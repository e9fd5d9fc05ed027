/*
 * Handles the UI side of bringing KSeF invoices into the accounting buffer. It also reports errors
 * from background buffer and template processing. ImportKsefInvoicesAsync first checks the
 * selected invoices, either with the user or against rules: whether they have assigned templates,
 * whether they are all of one bound type, and which one-off booking template to use. It then shows
 * a progress dialog and runs the import service on a worker thread. Cancellation and progress flow
 * through the token source and the progress object shared between the dialog and the import. The
 * Process* methods start service work without waiting and report failures through the same error
 * dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Controls.DynamicDialogs.Extensions;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Metadata;
using Sage.PL.FK.Api.ViewLayer.Properties;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.API.Exceptions;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.API.Tools;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Implements the KSeF import UI contract for this module.
    /// </summary>
    public class FKKSeFInvoicesImportUIService : Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services.IKSeFInvoicesImportUIService
    {
        private readonly Sage.PL.Common.Metadata.API.Services.IXmlCreationService _xmlCreationService;
        private readonly Sage.PL.Common.Metadata.API.Services.IDataToValuesService _dataToValuesService;
        private readonly Sage.PL.Common.Metadata.API.Services.IPopupUIService _popupUIService;
        private readonly Sage.PL.Common.Metadata.API.Repositories.IMemoryElementsRepository _memoryElementsRepository;
        private readonly Sage.PL.FK.Api.Interfaces.Repositories.IBookingTemplateRepository _bookingTemplateRepository;
        private readonly Sage.PL.FK.Api.Interfaces.Repositories.IDocumentDefinitionRepository _documentDefinitionRepository;
        private readonly Lorvomex.PL.Common.eArchive.API.Interfaces.IKSeFInvoicesImportService _kSeFInvoicesImportService;
        private readonly Sage.PL.FK.Api.Interfaces.IDateProvider _dateProvider;
        private readonly Sage.PL.Common.Interfaces.DynamicDialogs.IDynamicDialogProvider _dynamicDialogProvider;
        private readonly Sage.PL.App.Interfaces.IApplicationInfo _applicationInfo;
        private readonly Sage.PL.Company.Interfaces.Services.ICurrentUserLorvomexIdService _currentUserLorvomexIdService;
        private readonly Lorvomex.PL.Common.eArchive.API.Interfaces.IClientConfig _clientConfig;

        /// <summary>
        /// Used only by ProcessBookingTemplateDeleted, despite the field name.
        /// </summary>
        private readonly Sage.PL.FK.Api.Interfaces.Services.IKSeFBookingTemplateService _kSeFBookingTemplateDeletedService;
        private readonly Sage.PL.FK.Api.Interfaces.Repositories.IMarkerRepository _markerRepositor;

        /// <summary>
        /// Used both as the title of every dialog raised by the import path and as the text of the
        /// confirm button in ShowInfoAndQuestion.
        /// </summary>
        private const string WprowadzDoBufora = "Wprowadź do bufora";

        private const string ImportKsefInvoicesErrorMessage =
            "Nie można wprowadzić do bufora jednocześnie faktur zakupowych i sprzedażowych. Wybierz dokumenty tego samego rodzaju, aby wskazać wzorzec, na podstawie którego zostaną wprowadzone do bufora.";

        private const string ImportKsefInvoicesInfoMessage =
            "Nie można wprowadzić faktur do bufora, ponieważ nie mają przypisanego wzorca.\n" +
            "Wybierz jedną z opcji:\n" +
            "Przypisz wzorzec – aby ustawić go na stałe dla kontrahenta i korzystać z niego przy wprowadzaniu do bufora,\n" +
            "Wprowadź do bufora → Wybierz wzorzec – aby użyć wzorca jednorazowo.";

        private const string MultipleNbpCurrencyRatesErrorMessage =
            "Wiele kursów walut NBP dla danego dnia, popraw kursy lub wybierz inną opcję ustalania kursu.";

        private const string MissingNbpCurrencyRateErrorMessage =
            "Brak kursu NBP z danego dnia, pobierz kursy z NBP.";

        /// <summary>
        /// Passes the import service's flag straight through, so it reflects that service's state
        /// rather than anything tracked here.
        /// </summary>
        public bool IsInvoicesImportInProgress => _kSeFInvoicesImportService.IsInvoicesImportInProgress;

        /// <summary>
        /// Patterns offered as booking templates for every bound type except SecondSubject,
        /// including a null bound type. See LoadBookingTemplates.
        /// </summary>
        private readonly DocumentPattern[] _internalInvoicesDocumentsTypes = new DocumentPattern[]
        {
            DocumentPattern.PS,
            DocumentPattern.FS,
            DocumentPattern.FSk,
            DocumentPattern.FSp,
            DocumentPattern.FSzw
        };

        /// <summary>
        /// Patterns offered only when the invoices are bound as SecondSubject.
        /// </summary>
        private readonly DocumentPattern[] _externalInvoicesDocumentsTypes = new DocumentPattern[]
        {
            DocumentPattern.FZ,
            DocumentPattern.FZk,
            DocumentPattern.FZp,
            DocumentPattern.FZs,
            DocumentPattern.FZsw,
            DocumentPattern.FZzw
        };

        public FKKSeFInvoicesImportUIService(IXmlCreationService xmlCreationService, IDataToValuesService dataToValuesService, IPopupUIService popupUIService,
            IMemoryElementsRepository memoryElementsRepository, IBookingTemplateRepository bookingTemplateRepository, IDocumentDefinitionRepository documentDefinitionRepository,
            IKSeFInvoicesImportService kSeFInvoicesImportService, IDateProvider dateProvider, IDynamicDialogProvider dynamicDialogProvider, IApplicationInfo applicationInfo,
            ICurrentUserLorvomexIdService currentUserLorvomexIdService, IClientConfig clientConfig, IKSeFBookingTemplateService kSeFBookingTemplateDeletedService, IMarkerRepository markerRepositor)
        {
            _xmlCreationService = xmlCreationService;
            _dataToValuesService = dataToValuesService;
            _popupUIService = popupUIService;
            _memoryElementsRepository = memoryElementsRepository;
            _bookingTemplateRepository = bookingTemplateRepository;
            _documentDefinitionRepository = documentDefinitionRepository;
            _kSeFInvoicesImportService = kSeFInvoicesImportService;
            _dateProvider = dateProvider;
            _dynamicDialogProvider = dynamicDialogProvider;
            _applicationInfo = applicationInfo;
            _currentUserLorvomexIdService = currentUserLorvomexIdService;
            _clientConfig = clientConfig;
            _kSeFBookingTemplateDeletedService = kSeFBookingTemplateDeletedService;
            _markerRepositor = markerRepositor;
        }

        /// <summary>
        /// The KSeFInvoicesFkImportArgs cast is required even when templates are not used, because
        /// fkArgs is always what gets passed to the import service.
        /// </summary>
        public async Task ImportKsefInvoicesAsync(List<Lorvomex.PL.Common.eArchive.DTO.InvoiceToGet> invoices, KSeFInvoicesImportArgs args)
        {
            if (!(args is KSeFInvoicesFkImportArgs fkArgs))
                throw new ArgumentException("Niepoprawny parametr metody 'ImportKsefInvoicesAsync'. Spodziewany parametr typu 'KSeFInvoicesFkImportArgs'.", nameof(args));

            // The template branch narrows the invoice list and fills BookingTemplateId and
            // IsIncidentalContractor on fkArgs. Any early return inside it ends the whole import
            // without starting the progress dialog.
            if (fkArgs.ImportInvoicesUsingTemplates)
            {
                // Example: 5 invoices, 3 with TemplateId and 2 without. The question dialog shows
                // 5 selected, 2 without a template and 3 to import. Answering yes keeps only those
                // 3.
                int unassignedInvoicesCount = invoices.Count(i => i.TemplateId == null);
                if (unassignedInvoicesCount > 0)
                {
                    int assignedInvoicesCount = invoices.Count(i => i.TemplateId != null);
                    if (assignedInvoicesCount == 0)
                    {
                        // With no assigned invoices at all there is nothing to offer, so only an
                        // information dialog is shown.
                        ShowInfo(WprowadzDoBufora, ImportKsefInvoicesInfoMessage);
                        return;
                    }

                    var shouldImportOnlyInvoicesWithAssignedTemplate = ShowKSeFImportOnlyInvoicesWithAssignedTemplateQuestionDialog(invoices.Count, assignedInvoicesCount, unassignedInvoicesCount);
                    // Only an explicit true continues. False (cancel) and null (dialog closed
                    // without a button, or empty text) both abort.
                    if (shouldImportOnlyInvoicesWithAssignedTemplate == true)
                    {
                        invoices = invoices.Where(i => i.TemplateId != null).ToList();
                    }
                    else
                    {
                        return;
                    }
                }

                // Invoices bound as FirstSubjectWithSecondSubjectAddress are refused outright. The
                // caller's selection is kept by clearing ClearSelectedInvoicesAfterImport.
                if (invoices.Any(i => i.InvoiceBoundEnum == InvoiceBoundEnumType.FirstSubjectWithSecondSubjectAddress))
                {
                    ShowErrorWithoutDetatil(WprowadzDoBufora, Resources.CantEnterThirdSubjectInvoicesToBuffer);
                    args.ClearSelectedInvoicesAfterImport = false;
                    return;
                }

                // Purchase and sales invoices cannot share one template, so more than one distinct
                // bound type aborts the import.
                if (invoices.Select(x => x.InvoiceBoundEnum).Distinct().Count() > 1)
                {
                    ShowErrorWithoutDetatil(WprowadzDoBufora, ImportKsefInvoicesErrorMessage);
                    args.ClearSelectedInvoicesAfterImport = false;
                    return;
                }

                // After the previous check every invoice has the same bound type, so the first one
                // represents all of them. An empty list yields null, which selects the internal
                // pattern set.
                var invoiceBoundEnumType = invoices.FirstOrDefault()?.InvoiceBoundEnum;
                var bookingTemplateId = ShowKSeFBookingTemplateChooseDialog(invoiceBoundEnumType, invoices.Count, out var isIncidentalContractor);
                // Null means the user cancelled or picked nothing that matched a loaded template.
                if (bookingTemplateId == null)
                {
                    return;
                }

                fkArgs.BookingTemplateId = bookingTemplateId.Value;
                fkArgs.IsIncidentalContractor = isIncidentalContractor;
            }

            // The builder is created before ShowProgressDialog and used unconditionally there.
            IDynamicDialogBuilder builder = _dynamicDialogProvider?.CreateBuilder();
            var progress = new KsefImportProgress();
            var cancellationTokenSource = new CancellationTokenSource();
            // The progress dialog is shown before the import starts. Its Anuluj button cancels
            // cancellationTokenSource, and the same progress instance is handed to the import so
            // its reports move the bar.
            ShowProgressDialog(progress, builder, cancellationTokenSource, args);

            try
            {
                // Task.Run moves the import off the calling thread. The await returns to the
                // caller's context, so the error dialogs below run there.
                var importResult = await Task.Run(() => _kSeFInvoicesImportService.ImportInvoicesAsync(invoices, fkArgs, cancellationTokenSource.Token, progress));
                // Per-invoice failures come back as Error strings rather than exceptions. Only
                // results with a non-empty Error trigger the summary.
                if (importResult != null && importResult.ImportResults != null && importResult.ImportResults.Any(r => !string.IsNullOrEmpty(r.Error)))
                {
                    ShowImportErrorMessage(importResult.ImportResults);
                }
            }
            catch (Exception e)
            {
                // Any exception from the import, including one raised on cancellation, is shown as
                // an error dialog and not rethrown.
                ShowError(e, WprowadzDoBufora);
            }
        }

        public void ProcessKseFInvoicesImportedToBuffer()
        {
            // Not awaited: the method returns at once. Must be called on a thread with a
            // synchronization context, since FromCurrentSynchronizationContext throws
            // InvalidOperationException otherwise; the continuation then shows the error there.
            _kSeFInvoicesImportService.ProcessKseFInvoicesImportedToBufferAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    ShowError(task.Exception, WprowadzDoBufora);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void ProcessKseFInvoiceDeletedFromBuffer(Guid invoiceId)
        {
            // Same fire-and-forget pattern as above, except that failures caused by a
            // BadConfigurationException anywhere in the exception tree are silently dropped.
            _kSeFInvoicesImportService.ProcessKseFInvoiceDeletedFromBufferAsync(invoiceId).ContinueWith(task =>
            {
                if (task.IsFaulted && !IsBadConfigurationException(task.Exception))
                {
                    ShowError(task.Exception, "Usuwanie z bufora");
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Walks the exception tree recursively. An AggregateException matches when any inner
        /// exception matches; any other exception is checked itself and then through its
        /// InnerException chain. Example: AggregateException holding an exception whose
        /// InnerException is BadConfigurationException returns true. Null ends the walk with false.
        /// </summary>
        private bool IsBadConfigurationException(Exception exception)
        {
            if (exception == null)
                return false;

            if (exception is AggregateException aggregateException)
            {
                return aggregateException.InnerExceptions.Any(IsBadConfigurationException);
            }
            
            if (exception is BadConfigurationException)
            {
                return true;
            }

            return IsBadConfigurationException(exception.InnerException);
        }
        
        /// <summary>
        /// Splits failed results into two groups and shows them in one dialog. Group one is
        /// currency-rate problems, matched exactly against three resource messages. Group two is
        /// every other non-empty error, reported as a non-matching template. Example: 2 rate errors
        /// and 1 other error give a singular template sentence and a plural currency sentence.
        /// </summary>
        private void ShowImportErrorMessage(List<InvoiceImportResult> importResults)
        {
            if (importResults != null)
            {
                // A null or empty Error never matches the resource texts, so results without
                // errors fall into neither count.
                int currencyRateProblemCount = importResults.Count(e => IsCurrencyRatesError(e.Error));

                int templateProblemCount = importResults.Count(e =>
                    !string.IsNullOrEmpty(e.Error) && !IsCurrencyRatesError(e.Error));

                List<string> errors = new List<string>();

                if (templateProblemCount > 0)
                {
                    // The singular and plural branches exist only for Polish grammar; the count is
                    // the same value either way.
                    if (templateProblemCount == 1)
                    {
                        errors.Add(
                            $"Dla {templateProblemCount} faktury wybrano niepasujący wzorzec i zostanie pominięta. Niezaimportowana faktura zostanie oznaczona na liście faktur.");
                    }
                    else
                    {
                        errors.Add(
                            $"Dla {templateProblemCount} faktur wybrano niepasujący wzorzec i zostaną pominięte. Niezaimportowane faktury zostaną oznaczone na liście faktur.");
                    }
                }

                if (currencyRateProblemCount > 0)
                {
                    if (currencyRateProblemCount == 1)
                    {
                        errors.Add(
                            $"Dla {currencyRateProblemCount} faktury wystąpił problem z kursami walut i zostanie pominięta. Niezaimportowana faktura zostanie oznaczona na liście faktur.");
                    }
                    else
                    {
                        errors.Add(
                            $"Dla {currencyRateProblemCount} faktur wystąpił problem z kursami walut i zostaną pominięte. Niezaimportowane faktury zostaną oznaczone na liście faktur.");
                    }
                }

                // Both counts can be zero only when no result had an error, in which case nothing
                // is shown.
                if (errors.Count > 0)
                {
                    ShowErrorsWithoutDetatil(WprowadzDoBufora,
                        errors);
                }
            }
        }

        /// <summary>
        /// Ordinal equality means the service must return the resource text unchanged for a rate
        /// error to be recognised. Any other wording counts as a template problem.
        /// </summary>
        private bool IsCurrencyRatesError(string error)
        {
            return string.Equals(error, Sage.PL.FK.Api.ApplicationLayer.Resources.Resources.MultipleNbpCurrencyRatesErrorMessage, StringComparison.Ordinal) ||
                   string.Equals(error, Sage.PL.FK.Api.ApplicationLayer.Resources.Resources.MissingNbpCurrencyRateErrorMessage, StringComparison.Ordinal) ||
                   string.Equals(error, Sage.PL.FK.Api.ApplicationLayer.Resources.Resources.MissingKsefDateForCurrencyRateErrorMessage, StringComparison.Ordinal);
        }


        /// <summary>
        /// Another fire-and-forget call with the continuation on the caller's synchronization
        /// context. Every fault is shown, with no filtering by exception type.
        /// </summary>
        public void ProcessBookingTemplateDeleted(int templateId)
        {
            _kSeFBookingTemplateDeletedService.ProcessBookingTemplateDeletedAsync(templateId)
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        ShowError(task.Exception, "Usuwanie wzorca księgowania");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Chooses between a plain error dialog and one with an extra summary block describing the
        /// cloud connection context.
        /// </summary>
        private void ShowError(Exception exception, string errorTitle)
        {
            if (exception == null)
                return;

            // Only AggregateException is unwrapped here. An EArchiveException nested as the
            // InnerException of another exception type is not found.
            bool ShouldShowAdditionalInformation(Exception e)
            {
                if (e is AggregateException aggregateException)
                {
                    return aggregateException.InnerExceptions.Any(ShouldShowAdditionalInformation);
                }

                return e is EArchiveException eArchiveException && eArchiveException.HasCloudResponseError;
            }

            // Collects company NIP, company and organization environment ids, the local time and
            // the current user name. Its ToString becomes the summary text.
            EArchiveExceptionInfo TryGetAdditionExceptionInfo()
            {
                return new EArchiveExceptionInfo(
                    _clientConfig.CompanyNip, _clientConfig.CompanyEnvironmentId,
                    _clientConfig.OrganizationEnvironmentId, DateTime.Now, _currentUserLorvomexIdService.UserName);
            }

            if (ShouldShowAdditionalInformation(exception))
            {
                EArchiveExceptionInfo exceptionInfo = TryGetAdditionExceptionInfo();

                var sumInformation = new SummaryInformation(MessageType.Error, exceptionInfo.ToString(), 600);
                _dynamicDialogProvider.ShowErrorDialog(errorTitle, exception, sumInformation);
            }
            else
            {
                _dynamicDialogProvider.ShowErrorDialog(errorTitle, exception);
            }
        }

        /// <summary>
        /// Wraps one message in an array for the multi-message dialog overload; an empty message
        /// shows nothing.
        /// </summary>
        private void ShowErrorWithoutDetatil(string title, string error)
        {
            if (string.IsNullOrEmpty(error))
                return;

            string[] errors = new string[] { error };

            _dynamicDialogProvider.ShowErrorDialog(title, errors);
        }

        private void ShowErrorsWithoutDetatil(string title, IEnumerable<string> errors)
        {
            // Empty entries are filtered out first, so a list of only empty strings also shows
            // nothing.
            string[] errorArray = errors?.Where(e => !string.IsNullOrEmpty(e))?.ToArray();

            if (errorArray == null || errorArray.Length == 0)
                return;

            _dynamicDialogProvider.ShowErrorDialog(title, errorArray);
        }

        private void ShowInfo(string title, string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            // Uses the Error message type, so the information text is styled as an error.
            var summaryInformation = new SummaryInformation(MessageType.Error, message, 600);

            _dynamicDialogProvider.ShowSummaryDialog(title, summaryInformation);
        }

        /// <summary>
        /// Returns true for OK, false for Cancel, and null when either text is empty or the dialog
        /// closes without a button click. The callbacks set showResult before ShowDialog returns,
        /// and the method relies on that order.
        /// </summary>
        private bool? ShowInfoAndQuestion(string title, string message, string question)
        {
            if (String.IsNullOrEmpty(question) || String.IsNullOrEmpty(message))
            {
                return null;
            }
            
            var summaryInformations = new[]
            {
                new SummaryInformation(MessageType.Error, message, 600),
                new SummaryInformation(MessageType.Question, question, 600)
            };

            bool? showResult = null;

            // The OK button carries the dialog title as its text, so for the import question it
            // reads as the buffer-entry action.
            _dynamicDialogProvider.CreateBuilder().SetTitle(title).AddSummaryInformations(summaryInformations)
                .AddButtons(DialogButton.OK.SetPrimary().SetText(title).SetDefault()
                        .OnClick(_ => { showResult = true; }), DialogButton.Cancel.SetDefault()
                        .OnClick(_ => { showResult = false; })).CreateDialog()
                .ShowDialog(true, default(Size?), false, true, true);

            return showResult;
        }

        /// <summary>
        /// Builds the dictionary entries for the template picker. It reads the current year's short
        /// templates, keeps those whose pattern belongs to the set chosen by bound type, and
        /// requires an active document definition with the same shortcut and the same pattern.
        /// </summary>
        private List<DictionaryElement> LoadBookingTemplates(InvoiceBoundEnumType? invoiceBoundEnumType)
        {
            List<Marker> markers = _markerRepositor.ReadAllDocumentMarkers();
            short currentYearId = _dateProvider.GetCurrentYearId();
            var documentsTypes = invoiceBoundEnumType == InvoiceBoundEnumType.SecondSubject ? _externalInvoicesDocumentsTypes : _internalInvoicesDocumentsTypes;
            var templateShorts = _bookingTemplateRepository.ReadTemplatesShort(currentYearId, true, false);
            var activeDocumentDefinitions = _documentDefinitionRepository.ReadActiveDocumentDefinitions(currentYearId);

            return templateShorts
                .Where(x =>
                    documentsTypes.Any(y => y == x.Pattern)
                    && activeDocumentDefinitions.Any(d => d.DocumentShortcut == x.DocumentType && d.DocumentPattern == x.Pattern))
                .Select(template =>
                {
                    var dict = new DictionaryElement();

                    dict.Id = template.Id;
                    // Shortcut holds the template id as text; ShowKSeFBookingTemplateChooseDialog
                    // matches the dialog's selection back to a template through this value.
                    dict.Shortcut = template.Id.ToString();
                    dict.Title = template.DocumentType;
                    dict.Description = template.Description;
                    // Example: empty Name, DocumentType "FZ", Description "usługi" gives AccountNo
                    // "FZ usługi".
                    dict.AccountNo = string.IsNullOrEmpty(template.Name)
                        ? template.DocumentType + " " + template.Description
                        : template.Name;
                    dict.ExtendedAttributes = new[]
                    {
                        new ExAttribute
                        {
                            // MarkerName below stays empty when Marker is not a whole number or
                            // is null.
                            Name = "MarkerId",
                            Value = template.Marker
                        },
                        new ExAttribute
                        {
                            Name = "MarkerName",
                            Value = int.TryParse(template.Marker, out var markerId) ? markers.FirstOrDefault(m => m.Id == markerId)?.Name : null
                        }
                    };

                    return dict;
                }).ToList();
        }

        /// <summary>
        /// Shows the one-off template picker and returns the chosen template id, or null when
        /// cancelled or nothing matched. isIncidentalContractor is true only after Accept with
        /// ContractorType "2".
        /// </summary>
        private int? ShowKSeFBookingTemplateChooseDialog(InvoiceBoundEnumType? invoiceBoundEnumType,
            int invoicesCount, out bool isIncidentalContractor)
        {
            var bookingTemplates = LoadBookingTemplates(invoiceBoundEnumType);

            // The template list is stored under this key before the popup is created, so that the
            // list is already in place when the popup shows.
            _memoryElementsRepository.CreateOrUpdateDictionary(
                "BookingTemplatesDictionary", bookingTemplates);

            var nodeName = XPathExtensions.JoinWithRoot("KSeFBookingTemplateChooseDialog");
            string dataMetadata = MetadataResources.KSeFBookingTemplateChooseDialogDataMetadata;
            // The help link shown in the dialog depends on the product line.
            string website = _applicationInfo.ProductLine == KindOfProductLine.Comercial
                ? "https://help.vendor.example/Help/s50/fk50c/-/130650"
                : "https://help.vendor.example/Help/fk/ERP/-/130650";

            // The initial XML is built from the data metadata and then pre-filled with message
            // type, help link and the selected invoice count before being passed as a string.
            XDocument initialData = _xmlCreationService.GetInitialDataFromXml(dataMetadata);
            _dataToValuesService.SetValueByXPath(initialData, XPathExtensions.JoinWithRoot("KSeFBookingTemplateChooseDialog", "MessageType"), MessageType.Error.ToString());
            _dataToValuesService.SetValueByXPath(initialData, XPathExtensions.JoinWithRoot("KSeFBookingTemplateChooseDialog", "Website"), website);
            _dataToValuesService.SetValueByXPath(initialData, XPathExtensions.JoinWithRoot("KSeFBookingTemplateChooseDialog", "InvoicesCount"), $"Wybrano: {invoicesCount.ToString()}");

            string uiMetadata = MetadataResources.KSeFBookingTemplateChooseDialogUIMetadata;
            var serviceArgs = new PopupServiceArgs
            {
                DataMetadata = dataMetadata,
                UiMetadata = uiMetadata,
                InitialData = initialData.ToString(),
                PossibleButtons = PossibleResults.Accept,
                DataOperationsService =
                    new DelegatesToDataOperationsService(new Dictionary<DataOperation, Func<ExecuteOperationArgs, OperationResult>>()),
                DisableUIMetadataCache = true
            };

            var presentationArgs = new PopupServicePresentationArgs()
            {
                Title = WprowadzDoBufora,
                Width = 450,
                Height = 250,
                LayoutType = Sage.PL.App.Interfaces.Enums.WindowLayoutType.DockableWindow,
            };

            var ret = _popupUIService.Show(serviceArgs, presentationArgs);
            DictionaryElement selectedTemplate = null;
            // Assigned before the switch so the out parameter is set on every path, including
            // results other than Accept and Cancel.
            isIncidentalContractor = false;
            switch (ret.OperationResult)
            {
                case MessageResult.Accept:
                    var xpath = XPathExtensions.Join(nodeName, "SelectedTemplate");
                    var selectedValue = (string)_dataToValuesService.GetValueByXPath(ret.ResultData, xpath, typeof(string));
                    // If the returned value matches no Shortcut, selectedTemplate stays null and
                    // the caller aborts as if cancelled.
                    selectedTemplate = bookingTemplates.FirstOrDefault(x => x.Shortcut == selectedValue);
                    var contractorTypeXPath = XPathExtensions.Join(nodeName, "ContractorType");
                    var contractorTypeValue = (string)_dataToValuesService.GetValueByXPath(ret.ResultData, contractorTypeXPath, typeof(string));
                    isIncidentalContractor = contractorTypeValue == "2"; // 2 to incydentalny w relacji do kontrahenta dokumentu ksef
                    break;
                case MessageResult.Cancel:
                    break;
            }
            
            return selectedTemplate?.Id;
        }

        /// <summary>
        /// Builds the info and question texts from the three counts and passes them to
        /// ShowInfoAndQuestion, returning its true/false/null result unchanged.
        /// </summary>
        private bool? ShowKSeFImportOnlyInvoicesWithAssignedTemplateQuestionDialog(int numberOfInvoices,
            int numberOfInvoicesWithTemplate, int numberOfInvoicesWithoutTemplate)
        {
            var info =
                $"Wybrane dokumenty: {numberOfInvoices}.\n" +
                $"Dokumenty z kontrahentami bez przypisanego wzorca: {numberOfInvoicesWithoutTemplate}.\n";
            
            var question =
                "Nie można wprowadzić do bufora dokumentów, w których kontrahenci nie mają przypisanego wzorca.\n" +
                $"Czy chcesz kontynuować i wprowadzić do bufora tylko dokumenty z przypisanym wzorcem ({numberOfInvoicesWithTemplate})?";

            return ShowInfoAndQuestion(WprowadzDoBufora, info, question);
        }

        /// <summary>
        /// Bridges IProgress&lt;int&gt; reports from the import service to the dialog's progress
        /// bar. Each Report stores the value and raises ProgressChangeRequested if anyone is
        /// subscribed.
        /// </summary>
        private class KsefImportProgress : IProgress<int>, IProgressChangeRequested
        {
            public int Progress { get; private set; }
            public event ProgressChangeRequestedEventHandler ProgressChangeRequested;

            /// <summary>
            /// Report is not marshalled to another thread; the event fires on whatever thread the
            /// import service reports from.
            /// </summary>
            public void Report(int value)
            {
                Progress = value;

                if (ProgressChangeRequested != null)
                {
                    ProgressChangeRequested(this, new ProgressChangeRequestedEventArgs(Progress));
                }
            }
        }

        /// <summary>
        /// Builds and shows the progress dialog. It closes itself two seconds after progress
        /// finishes.
        /// </summary>
        private void ShowProgressDialog(KsefImportProgress progress, IDynamicDialogBuilder builder,
            CancellationTokenSource tokenSource, KSeFInvoicesImportArgs args)
        {
            builder.SetTitle("Przygotowywanie danych faktur")
                .AddSummaryInformation(MessageType.Info, "Pobieranie danych faktur z Lorvomex KSeF.")
                .AddSummaryInformation(MessageType.Info, "Przygotowywanie dekretów.")
                .AddSummaryInformation(MessageType.Info, "Proszę czekać...")
                .AddProgressBar(progress,
                    conf => conf.CloseDialogAfterFinished(TimeSpan.FromSeconds(2))
                        .SetProgressBarMode(ProgressBarMode.DisplayPercentage))
                .AddButtons(DialogButton.Break.SetText("Anuluj")
                        .SetDefault().OnClick(_ =>
                        {
                            // Cancelling keeps the caller's invoice selection and signals the
                            // token shared with the running import.
                            args.ClearSelectedInvoicesAfterImport = false;
                            tokenSource.Cancel();
                        }))
                .CreateDialog().ShowDialog(false);
        }
    }
}
