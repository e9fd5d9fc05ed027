/*
 * Serves the data operations of the accounting record parameters form. It reports which named
 * operations it handles and runs them. ExecuteOperation dispatches by name to one of several
 * steps: validating the account/mask, period and amount fields; saving the parameters; the
 * after-load and close steps; or picking accounts from the chart of accounts. Saving hands the
 * submitted XML to the filter manager to get a unique element and records telemetry for a changed
 * date or amount. It then stores the settings and publishes an event carrying that element and its
 * filter string. Validation checks accounts, masks and dates against the current financial year
 * taken from the date provider.
 */
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Application;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Messages.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    /// <summary>
    /// Registered for a single data path (see DataXPaths). Every field is set only in the
    /// constructor, so each operation takes all its input from the args it receives.
    /// </summary>
    public class AccountingRecordParametersDataOperationsUIService :
        IDataOperationsService
    {
        IAccountingRecordsCardIndexSettingsRepository accountingRecordsCardIndexSettingsRepository;
        IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository;
        IAccountingRecordsCardIndexFilterManager accountingRecordsCardIndexFilterManager;
        private readonly IFkNavigator fkNavigator;
        IEventAggregator eventAggregator;
        IShowMessage showMessage;
        private readonly IPeriodRepository periodRepository;
        private readonly IDateProvider dateProvider;
        private readonly IMetadataDTOFactory metadataDTOFactory;
        IAccountsPlanRepository accountsPlanRepository;
        private readonly IAccountingRecordsViewUIService accountingRecordsViewUIService;
        private readonly ITelemetryService telemetryService;
        private readonly IAccountsMaskValidationService _accountsMaskValidationService;

        /// <summary>
        /// Root element name, used both to build the data path in DataXPaths and as the window name
        /// published after load.
        /// </summary>
        private const string accountingRecordParameters = "AccountingRecordParameters";


        /// <summary>
        /// All dependencies are injected. The telemetry parameter is stored as telemetryService,
        /// which only the telemetry helper uses.
        /// </summary>
        public AccountingRecordParametersDataOperationsUIService(
            IAccountingRecordsCardIndexSettingsRepository accountingRecordsCardIndexSettingsRepository, 
            IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository, 
            IAccountingRecordsCardIndexFilterManager accountingRecordsCardIndexFilterManager, 
            IFkNavigator fkNavigator, 
            IEventAggregator eventAggregator, 
            IShowMessage showMessage,
            IPeriodRepository periodRepository,
            IDateProvider dateProvider, 
            IMetadataDTOFactory metadataDTOFactory,
            IAccountsPlanRepository accountsPlanRepository,
            IAccountingRecordsViewUIService accountingRecordsViewUIService,
            ITelemetryService telemetryLimitedService,
            IAccountsMaskValidationService accountsMaskValidationService)
        {
            this.accountingRecordsCardIndexSettingsRepository = accountingRecordsCardIndexSettingsRepository;
            this.accountingRecordsCardIndexRepository = accountingRecordsCardIndexRepository;
            this.accountingRecordsCardIndexFilterManager = accountingRecordsCardIndexFilterManager;
            this.fkNavigator = fkNavigator;
            this.eventAggregator = eventAggregator;
            this.showMessage = showMessage;
            this.periodRepository = periodRepository;
            this.dateProvider = dateProvider;
            this.metadataDTOFactory = metadataDTOFactory;
            this.dateProvider = dateProvider;
            this.accountsPlanRepository = accountsPlanRepository;
            this.accountingRecordsViewUIService = accountingRecordsViewUIService;
            this.telemetryService = telemetryLimitedService;
            _accountsMaskValidationService = accountsMaskValidationService;
        }


        #region interface IDataOperationsService

        /// <summary>
        /// Must stay in step with ExecuteOperation and GetOperations: the five names accepted here
        /// are the ones dispatched there, and any other name reports false.
        /// </summary>
        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            switch (operationArgs.OperationName)
            {
                case "LinkChartOfAccounts":
                case "Update":
                case "AfterLoad":
                case "Validation":
                case "CustomClose":
                    return new OperationResult(operationArgs, true);
                default:
                    return new OperationResult(operationArgs, false);
            }
        }
        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // Every branch returns inside the using block, so the operation context is disposed
            // once the chosen handler has finished.
            using (var opContext = new OperationContext())
            {
                switch (operationArgs.OperationName)
                {
                    case "LinkChartOfAccounts":
                        return LinkChartOfAccounts(operationArgs);
                    case "Update":
                        return ExecuteUpdate(operationArgs);
                    case "AfterLoad":
                        return ExecuteAfterLoad(operationArgs);
                    case "Validation":
                        return Validation(operationArgs);
                    // CustomClose does no work and returns success with BreakOperationsSequence
                    // set, like AfterLoad and a failed update.
                    case "CustomClose":
                        return new OperationResult(operationArgs, true)
                        {
                            BreakOperationsSequence = true
                        };

                    default:
                        return ExecuteOperationNotImplemented(operationArgs);
                }
            }
        }

        /// <summary>
        /// Errors are attached to the DTO fields rather than returned. One errorIndex counter runs
        /// across all fields, so the numbers are unique in the whole form: a missing account plus
        /// AmountFrom greater than AmountTo gives messages 1 and 2. Every check runs, and none
        /// stops the later ones.
        /// </summary>
        private OperationResult Validation(ExecuteOperationArgs operationArgs)
        {
            var dto = metadataDTOFactory.Create<AccountingRecordParameters>(operationArgs, true);

            var accountsList = GetListOfNonExistsAccount(operationArgs);
            var listOfMasksWithNoAccounts = GetMasksWithNoAccounts(operationArgs);
            var errorIndex = 0;
            if (string.IsNullOrEmpty(dto.Account.Value))
            {
                errorIndex += 1;
                dto.Account.AddError($"{errorIndex}. Pole 'Konto/maska' nie może być puste.");
            }
            if (accountsList.Count > 0)
            {
                errorIndex += 1;
                dto.Account.AddError(accountsList.Count > 1 ? $"{errorIndex}. Podane konta: {string.Join(", ", accountsList)} nie istnieją." : $"{errorIndex}. Podane konto: {accountsList.First()} nie istnieje.");
            }
            if (listOfMasksWithNoAccounts.Count > 0)
            {
                errorIndex += 1;
                dto.Account.AddError(listOfMasksWithNoAccounts.Count > 1 ? $"{errorIndex}. Brak kont dla podanych wzorców: {string.Join(", ", listOfMasksWithNoAccounts)}." : $"{errorIndex}. Brak kont dla podanego wzorca: {listOfMasksWithNoAccounts.First()}.");
            }

            // The code expects a financial year whose Id equals the current year id. Its begin and
            // end dates bound both period fields.
            var financialYear = periodRepository.ReadAllFinancialYears().FirstOrDefault(t => t.Id == dateProvider.GetCurrentYearId());
            // Bounds are inclusive: a date equal to BeginDate or EndDate passes.
            if (dto.PeriodFrom.Value < financialYear.BeginDate || dto.PeriodFrom.Value > financialYear.EndDate)
            {
                errorIndex += 1;
                dto.PeriodFrom.AddError($"{errorIndex}. Data wskazana w polu 'Od' musi zawierać się w bieżącym roku obrachunkowym.");
            }
            if (dto.PeriodTo.Value < financialYear.BeginDate || dto.PeriodTo.Value > financialYear.EndDate)
            {
                errorIndex += 1;
                dto.PeriodTo.AddError($"{errorIndex}. Data wskazana w polu 'Do' musi zawierać się w bieżącym roku obrachunkowym.");
            }
            // Checked even when a bound already failed, so a reversed range outside the year can
            // collect two errors on PeriodFrom.
            if (dto.PeriodFrom.Value > dto.PeriodTo.Value)
            {
                errorIndex += 1;
                dto.PeriodFrom.AddError($"{errorIndex}. Data początkowa parametru 'Okres od do' nie może być późniejsza niż data końcowa.");
            }
            // AmountFrom equal to AmountTo is accepted; only a strictly greater lower bound fails.
            if (dto.AmountFrom.Value > dto.AmountTo.Value)
            {
                errorIndex += 1;
                dto.AmountFrom.AddError($"{errorIndex}. Kwota wskazana w polu 'Od' nie może być większa od kwoty w polu 'Do'.");
            }

            return metadataDTOFactory.GetResult(dto, operationArgs);
        }

        /// <summary>
        /// Splits the first Account element on ';' into entries. If the chart-of-accounts
        /// repository reports any entries over level 6, only that list is returned and the other
        /// checks are skipped. Otherwise the result gathers entries with a run of seven or more
        /// identical wildcards, plus plain accounts not found in the current year.
        /// </summary>
        private List<string> GetListOfNonExistsAccount(ExecuteOperationArgs operationArgs)
        {
            var accountsList = (operationArgs.Data.GetXDocument().Descendants("Account").FirstOrDefault().Value.Split(';').ToList());

            var listOfAccountsOverDeclaredLevel = accountsPlanRepository.FindAccountsOverDeclaredLevel(accountsList, 6);

            if (listOfAccountsOverDeclaredLevel.Any())
            {
                return listOfAccountsOverDeclaredLevel;
            }

            List<string> nonMatchings = new List<string>();
            // Strips a hyphen, an optional single character and a wildcard through to the end:
            // '201-1*' and '201-*' both become '201'. '201-10*' is left unchanged because two
            // characters sit between the hyphen and the wildcard, and being a mask it is not
            // looked up.
            string regexPattern = @"[-].?[*?].*";

            // These entries are reported exactly as typed, mask or not, so an over-long wildcard
            // run appears among the missing accounts.
            nonMatchings.AddRange(accountsList.Where(x => HasMoreThanSixConsecutiveWildcards(x)).ToList());
            // Only entries that are non-empty and no mask after the range suffix is removed are
            // looked up, and always in the current year.
            nonMatchings
                .AddRange(accountsList.Select(x => Regex.Replace(x, regexPattern, string.Empty))
                    .ToList()
                    .Where(account => !string.IsNullOrEmpty(account) && !isItAMask(account))
                    .Where(account => !accountsPlanRepository.CheckIfAccountExistInSpecificYear((int)dateProvider.GetCurrentYearId(), account)).ToList());
            return nonMatchings;
        }

        /// <summary>
        /// Re-reads and splits the same Account element as GetListOfNonExistsAccount, keeps only
        /// masks, and returns those that target no account in the current year. Unlike there, masks
        /// are passed whole, with any range suffix included.
        /// </summary>
        private List<string> GetMasksWithNoAccounts(ExecuteOperationArgs operationArgs)
        {
            return (operationArgs.Data.GetXDocument().Descendants("Account").FirstOrDefault().Value.Split(';').ToList())
                            .Where(mask => isItAMask(mask))
                            .Where(mask => !_accountsMaskValidationService.CheckIfMaskTargetsAnyAccountInSpecificYear((int)dateProvider.GetCurrentYearId(), mask)).ToList();
        }

        /// <summary>
        /// An entry counts as a mask when it contains '*' or '?'; null and empty strings never do.
        /// </summary>
        private bool isItAMask(string mask)
        {
            return !string.IsNullOrEmpty(mask) && ((mask.Contains("*") || mask.Contains("?")));
        }

        /// <summary>
        /// The backreference requires the same character repeated. Seven '*' or seven '?' in a row
        /// match, but six do not, and neither does a mixed run such as '*?*?*?*'.
        /// </summary>
        public bool HasMoreThanSixConsecutiveWildcards(string input)
        {
            string pattern = @"([*?])\1{6,}";
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// The filter manager turns the submitted XML into a unique element, and its filter string
        /// is built before anything is saved. Telemetry is recorded even if the save then fails. A
        /// failed settings update ends with success plus a broken sequence, skipping the BO fill,
        /// the view settings and the event; a successful one lets the sequence continue.
        /// </summary>
        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {
            bool executionPriority;
            operationArgs.TryGetParam("ExecutionPriority", out executionPriority);

            XDocument xDocument = operationArgs.Data.GetXDocument();
            var uid = this.accountingRecordsCardIndexFilterManager.Inject(operationArgs.Data.ToString());
            var filterString = this.accountingRecordsCardIndexFilterManager.CreateFilterStringFor(uid);
            SaveParametersTelemetry(xDocument, uid);

            if (!this.accountingRecordsCardIndexRepository.UpdateAccountingRecordParametersSettings(xDocument))
            {
                return new OperationResult(operationArgs, true)
                {
                    BreakOperationsSequence = true
                };
            };

            this.accountingRecordsCardIndexRepository.FillAccountingRecordsBOORComponentsBO(xDocument);
            UpdateAccountingRecordParametersViewSettings(operationArgs);
            // Subscribers receive the unique element and the filter string built from the same
            // injected data.
            eventAggregator.GetEvent<PubSubEvent<UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO>>>().Publish(new UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO>(uid, filterString));
            return new OperationResult(operationArgs, true)
            {
                BreakOperationsSequence = false
            };
        }


        /// <summary>
        /// Injects the loaded data to get its unique element, then announces the window under the
        /// AccountingRecordParameters name; the sequence is broken afterwards.
        /// </summary>
        private OperationResult ExecuteAfterLoad(ExecuteOperationArgs operationArgs)
        {
            var uid = this.accountingRecordsCardIndexFilterManager.Inject(operationArgs.Data.ToString());

            this.eventAggregator.GetEvent<PubSubEvent<UniqueWindowLoadedEvent>>().Publish(new UniqueWindowLoadedEvent(uid, accountingRecordParameters));
            return new OperationResult(operationArgs, true)
            {
                BreakOperationsSequence = true
            };
        }

        /// <summary>
        /// Only the buffer and financial-result flags are persisted as view settings. The remaining
        /// parameters were already stored through the card index repository in ExecuteUpdate.
        /// </summary>
        private void UpdateAccountingRecordParametersViewSettings(ExecuteOperationArgs operationArgs)
        {
            var dto = metadataDTOFactory.Create<AccountingRecordParameters>(operationArgs, true);

            var accountingRecordParametersViewSettings = new AccountingRecordParametersViewSettings
            {
                IncludeBufferRecords = dto.Buffer.Value,
                IncludeFinancialResult = dto.AddAmountsAccountedForFinancialResultAccount.Value
            };

            accountingRecordsCardIndexSettingsRepository.UpdateAccountingRecordParametersViewSettings(accountingRecordParametersViewSettings);

        }

        /// <summary>
        /// Error result for names the dispatcher does not know; the message includes the requested
        /// operation name.
        /// </summary>
        public OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            return new OperationResult(operationArgs,
                $"Operacja '{operationArgs.OperationName}' nie jest zaimplementowana",
                MessageSeverity.Error);
        }

        /// <summary>
        /// Rebuilds the full operation list on every call and looks up the entry by name.
        /// </summary>
        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            return this.GetOperations(dataXPath).GetOperationByName(operationName);
        }

        public IList<DataOperation> GetOperations(string dataXPath)
        {
            var operationList = new List<DataOperation>();

            // Only this operation carries the AppSide and WithUI tags.
            operationList.Add(new DataOperation(dataXPath, "LinkChartOfAccounts", new[] { "AppSide", "WithUI" }));
            operationList.Add(new DataOperation(dataXPath, "Validation"));
            operationList.Add(new DataOperation(dataXPath, "Update"));
            operationList.Add(new DataOperation(dataXPath, "CustomClose"));
            operationList.Add(new DataOperation(dataXPath, "AfterLoad"));
            return operationList;
        }

        /// <summary>
        /// Returns a new single-element array on each read, holding the root-joined
        /// AccountingRecordParameters path.
        /// </summary>
        public static IList<string> DataXPaths
        {
            get
            {
                return new[] { XPathExtensions.JoinWithRoot(accountingRecordParameters) };
            }
        }

        #endregion

        /// <summary>
        /// UseLinkAction is optional and is passed on as null when absent. Account selection itself
        /// happens in the view UI service, and the result carries AccountingRecordsFocusAccount set
        /// to true.
        /// </summary>
        private OperationResult LinkChartOfAccounts(ExecuteOperationArgs operationArgs)
        {
            object useLinkAction = operationArgs.GetParam<object>("UseLinkAction", null);
            
            this.accountingRecordsViewUIService.ChooseAccountsFromPlan(operationArgs, useLinkAction);

            return new OperationResult(operationArgs,
                null,
                new Dictionary<string, object>() { { "AccountingRecordsFocusAccount", true } });
        }

        /// <summary>
        /// Compares the parameters the filter manager holds for uid with the submitted document.
        /// Null-conditional reads make a missing element compare as null, so an element absent on
        /// both sides counts as unchanged. Date and amount are checked independently, so one call
        /// sends at most two page views, and a change in either AmountFrom or AmountTo sends a
        /// single Amount view.
        /// </summary>
        private void SaveParametersTelemetry(XDocument xDocument, IUniqueElement uid)
        {
            XDocument accountingRecordParameterXml = accountingRecordsCardIndexFilterManager.GetParametersFor(uid).GetXDocument();
            if (accountingRecordParameterXml.Root?.Element("Date")?.Value != xDocument.Root?.Element("Date")?.Value)
            {
                TrackTelemetry("Date");
            }
            if (accountingRecordParameterXml.Root?.Element("AmountFrom")?.Value != xDocument.Root?.Element("AmountFrom")?.Value ||
                accountingRecordParameterXml.Root?.Element("AmountTo")?.Value != xDocument.Root?.Element("AmountTo")?.Value)
            {
                TrackTelemetry("Amount");
            }
        }

        /// <summary>
        /// Every change is reported under the same page view name, told apart only by the
        /// ChangedProperty value.
        /// </summary>
        private void TrackTelemetry(string changedProperty)
        {
            var qTelemetryProperties = new Dictionary<string, string> { { "ChangedProperty", changedProperty } };
            telemetryService.TrackPageView("Zapisy na kontach - Parametry - Zmiana Parametrow", qTelemetryProperties);
        }
    }
}
