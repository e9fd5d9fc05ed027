/*
 * Handles the operations of the parameters form for the last-analytical-level turnovers card
 * index. Every operation runs inside an OperationContext. Validation builds the parameters from
 * the form data and checks the semicolon-separated account/mask field and the period months
 * against the current financial year. It numbers each error in the order it is found and returns
 * the outcome through the DTO factory. Update saves the parameter settings through the repository,
 * then publishes a filter-applied event built by the filter manager and stores the view settings.
 * AfterLoad publishes a window-loaded event, and LinkChartOfAccounts hands account selection to
 * the view UI service.
 */
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Application;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    public class AccountingTurnoversLastAnalyticalLevelParametersDataOperationsUIService : IDataOperationsService
    {
        private readonly IAccountingTurnoversLastAnalyticalLevelCardIndexRepository _accountingTurnoversLastAnalyticalRepository;
        private readonly IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager _filterManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPeriodRepository _periodRepository;
        private readonly IDateProvider _dateProvider;
        private readonly IMetadataDTOFactory _metadataDTOFactory;
        private readonly IAccountsPlanRepository _accountsPlanRepository;
        private readonly IAccountsMaskValidationService _accountsMaskValidationService;
        private readonly IAccountingTurnoversLastAnalyticalLevelViewUIService _accountingTurnoversLastAnalyticalLevelViewUIService;
        private readonly IServiceFactory _serviceFactory;
        private readonly IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository _accountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository;

        /// <summary>
        /// Used to build DataXPaths; AfterLoad passes the same text as a literal in its event.
        /// </summary>
        private const string accountingTurnoversLastAnalyticalLevelParameters = "AccountingTurnoversLastAnalyticalLevelParameters";

        public AccountingTurnoversLastAnalyticalLevelParametersDataOperationsUIService(
            IAccountingTurnoversLastAnalyticalLevelCardIndexRepository accountingTurnoversLastAnalyticalRepository,
            IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager accountingTurnoversLastAnalyticalLevelCardIndexFilterManager,
            IEventAggregator eventAggregator,
            IPeriodRepository periodRepository,
            IDateProvider dateProvider,
			IServiceFactory serviceFactory,
			IMetadataDTOFactory metadataDTOFactory,
            IAccountsPlanRepository accountsPlanRepository,
            IAccountsMaskValidationService accountsMaskValidationService,
            IAccountingTurnoversLastAnalyticalLevelViewUIService accountingTurnoversLastAnalyticalLevelViewUIService,
            IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository accountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository)
        {
            _serviceFactory = serviceFactory;
            _accountingTurnoversLastAnalyticalRepository = accountingTurnoversLastAnalyticalRepository;
            _filterManager = accountingTurnoversLastAnalyticalLevelCardIndexFilterManager;
            _eventAggregator = eventAggregator;
            _periodRepository = periodRepository;
            _dateProvider = dateProvider;
            _metadataDTOFactory = metadataDTOFactory;
            _accountsPlanRepository = accountsPlanRepository;
            _accountingTurnoversLastAnalyticalLevelViewUIService = accountingTurnoversLastAnalyticalLevelViewUIService;
            _accountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository = accountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository;
            _accountsMaskValidationService = accountsMaskValidationService;
        }

        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // These five names report true; any other name reports false.
            switch (operationArgs.OperationName)
            {
				case "LinkChartOfAccounts":
				case "Update":
				case "Validation":
				case "AfterLoad":
				case "CustomClose":
					return new OperationResult(operationArgs, true);

				default:
                    return new OperationResult(operationArgs, false);
            }
        }

        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            using (new OperationContext())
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

                    case "CustomClose":
                        // Succeeds without touching data, flagged with BreakOperationsSequence.
                        return new OperationResult(operationArgs, true) { BreakOperationsSequence = true };

                    default:
                        return ExecuteOperationNotImplemented(operationArgs);
                }
            }
        }

        private OperationResult Validation(ExecuteOperationArgs operationArgs)
        {
            // Both lists are computed before any check, from the raw Account element rather than
            // from the parameters object.
            AccountingTurnoversLastAnalyticalLevelParameters parameters = _metadataDTOFactory.Create<AccountingTurnoversLastAnalyticalLevelParameters>(operationArgs);
            List<string> listOfNonExistsAccount = GetListOfNonExistsAccount(operationArgs);
            List<string> list = GetMasksWithNoAccounts(operationArgs);
            // One counter is shared across all fields, so messages are numbered in the order
            // added. For example, an empty account plus a start after the end gives errors "1." on
            // Account and "2." on PeriodFrom.
            int errorCount = 0;
            if (string.IsNullOrEmpty(parameters.Account.Value))
            {
                errorCount++;
                parameters.Account.AddError($"{errorCount}. Pole 'Konto/maska' nie może być puste.");
            }
            if (listOfNonExistsAccount.Count > 0)
            {
                errorCount++;
                // The plural message joins all missing accounts with ", "; a single one uses the
                // singular form.
                parameters.Account.AddError((listOfNonExistsAccount.Count > 1) ? $"{errorCount}. Podane konta: {string.Join(", ", listOfNonExistsAccount)} nie istnieją." : $"{errorCount}. Podane konto: {listOfNonExistsAccount.First()} nie istnieje.");
            }
            if (list.Count > 0)
            {
                errorCount++;
                parameters.Account.AddError((list.Count > 1) ? $"{errorCount}. Brak kont dla podanych wzorców: {string.Join(", ", list)}." : $"{errorCount}. Brak kont dla podanego wzorca: {list.First()}.");
            }
            // The financial year is the one whose id matches the date provider's current year id.
            FinancialYear financialYear = _periodRepository.ReadAllFinancialYears().FirstOrDefault((FinancialYear t) => t.Id == _dateProvider.GetCurrentYearId());
            // Only year and month are compared, so days are ignored. With a year running April
            // 2023 to March 2024, a start of 31 March 2023 fails because its year equals the begin
            // year and month 3 is before month 4.
            if (parameters.PeriodFrom.Value.Year < financialYear.BeginDate.Year || (parameters.PeriodFrom.Value.Year == financialYear.BeginDate.Year && parameters.PeriodFrom.Value.Month < financialYear.BeginDate.Month) || parameters.PeriodFrom.Value.Year > financialYear.EndDate.Year || (parameters.PeriodFrom.Value.Year == financialYear.EndDate.Year && parameters.PeriodFrom.Value.Month > financialYear.EndDate.Month))
            {
                errorCount++;
                parameters.PeriodFrom.AddError($"{errorCount}. Miesiąc wskazany w polu 'Od' musi zawierać się w bieżącym roku obrachunkowym.");
            }
            if (parameters.PeriodTo.Value.Year < financialYear.BeginDate.Year || (parameters.PeriodTo.Value.Year == financialYear.BeginDate.Year && parameters.PeriodTo.Value.Month < financialYear.BeginDate.Month) || parameters.PeriodTo.Value.Year > financialYear.EndDate.Year || (parameters.PeriodTo.Value.Year == financialYear.EndDate.Year && parameters.PeriodTo.Value.Month > financialYear.EndDate.Month))
            {
                errorCount++;
                parameters.PeriodTo.AddError($"{errorCount}. Miesiąc wskazany w polu 'Do' musi zawierać się w bieżącym roku obrachunkowym.");
            }
            // This compares the whole values, days included, unlike the month-level range checks
            // above.
            if (parameters.PeriodFrom.Value > parameters.PeriodTo.Value)
            {
                errorCount++;
                parameters.PeriodFrom.AddError($"{errorCount}. Początek okresu nie może być późniejszy niż koniec okresu.");
            }
            // The factory turns the parameters, with any errors attached to their fields, into the
            // operation result.
            return _metadataDTOFactory.GetResult(parameters, operationArgs);
        }

        private List<string> GetListOfNonExistsAccount(ExecuteOperationArgs operationArgs)
        {
            // Takes the first Account element of the form data and splits it on ';' into
            // individual entries.
            List<string> source = XDocumentExtensions.GetXDocument(operationArgs.Data).Descendants("Account").FirstOrDefault().Value.Split(';')
                .ToList();
            // If the repository reports any entries over level 6, only those are returned and the
            // existence check below is skipped.
            List<string> list = _accountsPlanRepository.FindAccountsOverDeclaredLevel(source, 6);
            if (list.Any())
            {
                return list;
            }
            // This pattern removes everything from a '-' (optionally followed by one character)
            // and then '*' or '?' onward. For example, "201-*" becomes "201", so only the fixed
            // prefix is checked for existence. Entries that reduce to empty, and masks, are ignored.
            string pattern = "[-].?[*?].*";
            // Each trimmed entry is checked against the current year id cast to int, and only
            // entries not found are returned. For example, "202-1?" trims to "202", while "4*" has
            // no dash, stays a mask, and is left to GetMasksWithNoAccounts.
            return (from account in source.Select((string x) => Regex.Replace(x, pattern, "")).ToList()
                    where !string.IsNullOrEmpty(account) && !isItAMask(account)
                    where !_accountsPlanRepository.CheckIfAccountExistInSpecificYear((int)_dateProvider.GetCurrentYearId(), account)
                    select account).ToList();
        }

        private List<string> GetMasksWithNoAccounts(ExecuteOperationArgs operationArgs)
        {
            // Reads the same Account field, keeps only entries that are masks, and returns those
            // the validation service finds matching no account in the current year.
            return (from mask in (from x in XDocumentExtensions.GetXDocument(operationArgs.Data).Descendants("Account").FirstOrDefault().Value.Split(';')
                                  where isItAMask(x)
                                  select x).ToList()
                    where !_accountsMaskValidationService.CheckIfMaskTargetsAnyAccountInSpecificYear((int)_dateProvider.GetCurrentYearId(), mask)
                    select mask).ToList();
        }

        /// <summary>
        /// True for a non-empty string containing '*' or '?'; null or empty gives false.
        /// </summary>
        private bool isItAMask(string mask)
        {
            if (!string.IsNullOrEmpty(mask))
            {
                if (!mask.Contains("*"))
                {
                    return mask.Contains("?");
                }
                return true;
            }
            return false;
        }

        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {
            XDocument xDocument = XDocumentExtensions.GetXDocument(operationArgs.Data);
            AccountingTurnoversLastAnalyticalLevelParameters accountingTurnoversLastAnalyticalLevelParameters = _metadataDTOFactory.Create<AccountingTurnoversLastAnalyticalLevelParameters>(operationArgs);
            // The form data is injected and the filter string built before saving, so the event
            // below can use them.
            IUniqueElement uniqueElement = _filterManager.Inject(operationArgs.Data.ToString());
            string text = _filterManager.CreateFilterStringFor(uniqueElement);
            // When the repository reports failure, the result is still success but ends the
            // sequence, and no event is published and no view settings are written.
            if (!_accountingTurnoversLastAnalyticalRepository.UpdateAccountingTurnoversLastAnalyticalLevelParametersSettings(xDocument))
            {
                return new OperationResult(operationArgs, true)
                {
                    BreakOperationsSequence = true
                };
            }
            // Publishes the injected unique element together with its filter string.
            _eventAggregator.GetEvent<PubSubEvent<Sage.PL.App.Interfaces.Events.UniqueFilterAppliedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>>>().Publish(new Sage.PL.App.Interfaces.Events.UniqueFilterAppliedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>(uniqueElement, text));
            // View settings are stored only after a successful save and after the event has been
            // published.
            UpdateAccountingTurnoversLastAnalyticalLevelParametersViewSettings(operationArgs);
            return new OperationResult(operationArgs, true)
            {
                BreakOperationsSequence = false
            };
        }

        private OperationResult ExecuteAfterLoad(ExecuteOperationArgs operationArgs)
        {
            // Injects the loaded form data and announces it under the form's name; the result
            // always ends the sequence.
            IUniqueElement uniqueElement = _filterManager.Inject(operationArgs.Data.ToString());
            _eventAggregator.GetEvent<PubSubEvent<Sage.PL.App.Interfaces.Events.UniqueWindowLoadedEvent>>().Publish(new Sage.PL.App.Interfaces.Events.UniqueWindowLoadedEvent(uniqueElement, "AccountingTurnoversLastAnalyticalLevelParameters"));
            return new OperationResult(operationArgs, true)
            {
                BreakOperationsSequence = true
            };
        }

        private void UpdateAccountingTurnoversLastAnalyticalLevelParametersViewSettings(ExecuteOperationArgs operationArgs)
        {
            AccountingTurnoversLastAnalyticalLevelParameters accountingTurnoversLastAnalyticalLevelParameters = _metadataDTOFactory.Create<AccountingTurnoversLastAnalyticalLevelParameters>(operationArgs);
            // Copies the four inclusion flags from the form into a settings object before
            // persisting them.
            AccountingTurnoversLastAnalyticalLevelParametersViewSettings settings = new AccountingTurnoversLastAnalyticalLevelParametersViewSettings
            {
                IncludeBufferRecords = accountingTurnoversLastAnalyticalLevelParameters.Buffer.Value,
                IncludeYearEndTransfers = accountingTurnoversLastAnalyticalLevelParameters.YearEndTransfer.Value,
                IncludeBOInTurnovers = accountingTurnoversLastAnalyticalLevelParameters.IncludeBO.Value,
                IncludeOffBalanceAccounts = accountingTurnoversLastAnalyticalLevelParameters.OffBalanceAccounts.Value
            };
            _accountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository.UpdateAccountingTurnoversLastAnalyticalLevelParametersViewSettings(settings);
        }
        public OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            // Produces a warning result naming the operation rather than throwing.
            return new OperationResult(operationArgs, "Operacja '" + operationArgs.OperationName + "' nie jest zaimplementowana", MessageSeverity.Warning);
        }

        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            return GetOperations(dataXPath).GetOperationByName(operationName);
        }

        public IList<DataOperation> GetOperations(string dataXPath)
        {
            List<DataOperation> list = new List<DataOperation>();
            // Only this operation carries the "AppSide" and "WithUI" tags; the list order is
            // fixed.
            list.Add(new DataOperation(dataXPath, "LinkChartOfAccounts", new string[] { "AppSide", "WithUI" }));
            list.Add(new DataOperation(dataXPath, "Validation"));
            list.Add(new DataOperation(dataXPath, "Update"));
            list.Add(new DataOperation(dataXPath, "CustomClose"));
            list.Add(new DataOperation(dataXPath, "AfterLoad"));

            return list;
        }

        public static IList<string> DataXPaths => new[] {
            XPathExtensions.JoinWithRoot(accountingTurnoversLastAnalyticalLevelParameters)
        };

        private OperationResult LinkChartOfAccounts(ExecuteOperationArgs operationArgs)
		{
			// The "UseLinkAction" parameter is read untyped and passed unchanged to the account
			// chooser.
			object param = operationArgs.GetParam<object>("UseLinkAction");

			_accountingTurnoversLastAnalyticalLevelViewUIService.ChooseAccountsFromPlan(operationArgs, param);

			// The first dictionary is null; the second carries the focus-account flag set to true.
			return new OperationResult(operationArgs, (Dictionary<string, object>)null, new Dictionary<string, object>
			{
				{ "AccountingTurnoversLastAnalyticalLevelsFocusAccount", true }
			});
		}
	}
}
