/*
 * Handles the named data operations of the accounting turnover parameters form.
 * CanExecuteOperation says which operation names are accepted, and ExecuteOperation runs the
 * matching handler inside an OperationContext. Validation builds the parameters DTO and attaches
 * numbered errors for the account/mask filter and the period range, checking them against the
 * chart of accounts and the current financial year. Update publishes the filter built from the
 * form data and then stores the view flags. AfterLoad publishes a window-loaded event with that
 * filter. GetOperations and DataXPaths tell the metadata layer which operations exist and under
 * which data path.
 */
using Prism.Events;
using Prism.Ioc;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Application;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.API.Settings;
using Sage.PL.Database.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    /// <summary>
    /// The same five operation names appear in CanExecuteOperation, ExecuteOperation and
    /// GetOperations, so adding or renaming an operation means changing all three.
    /// </summary>
    public class AccountingTurnoverParametersDataOperationsUIService : IDataOperationsService
    {
        IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository;
        IAccountingTurnoversCardIndexFilterManager accountingTurnoversCardIndexFilterManager;
        IEventAggregator eventAggregator;
        private readonly IPeriodRepository periodRepository;
        private readonly IDateProvider dateProvider;
        private readonly IMetadataDTOFactory metadataDTOFactory;
        private readonly IAccountsMaskValidationService _accountsMaskValidationService;
        IAccountsPlanRepository accountsPlanRepository;
        IAccountingTurnoversViewUIService accountingTurnoversViewUIService;
        IServiceFactory serviceFactory;
        /// <summary>
        /// Used twice: as the element name joined to the root in DataXPaths, and as the window
        /// identifier sent in the AfterLoad event.
        /// </summary>
        private const string accountingTurnoverParameters = "AccountingTurnoverParameters";

        public AccountingTurnoverParametersDataOperationsUIService(IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository, IAccountingTurnoversCardIndexFilterManager accountingTurnoversCardIndexFilterManager,
            IEventAggregator eventAggregator, IPeriodRepository periodRepository, IDateProvider dateProvider,
            IServiceFactory serviceFactory, IMetadataDTOFactory metadataDTOFactory,
            IAccountsPlanRepository accountsPlanRepository, IAccountsMaskValidationService accountsMaskValidationService,
            IAccountingTurnoversViewUIService accountingTurnoversViewUIService)
        {
            this.serviceFactory = serviceFactory;
            this.accountingTurnoversCardIndexRepository = accountingTurnoversCardIndexRepository;
            this.accountingTurnoversCardIndexFilterManager = accountingTurnoversCardIndexFilterManager;
            this.eventAggregator = eventAggregator;
            this.periodRepository = periodRepository;
            this.dateProvider = dateProvider;
            this.metadataDTOFactory = metadataDTOFactory;
            this.accountsPlanRepository = accountsPlanRepository;
            this.accountingTurnoversViewUIService = accountingTurnoversViewUIService;
            _accountsMaskValidationService = accountsMaskValidationService;
        }

        /// <summary>
        /// Returns true for the five handled names and false for any other name, so
        /// ExecuteOperation's default branch runs only if a caller ignores this answer.
        /// </summary>
        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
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
            // The context is disposed when the chosen handler returns, so every handler runs
            // inside it.
            using (var context = new OperationContext())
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
                        // CustomClose does no work. Its only effect is a successful result with
                        // BreakOperationsSequence set, the same flag AfterLoad sets and Update
                        // clears.
                        return new OperationResult(operationArgs, true) { BreakOperationsSequence = true };
                    default:
                        return ExecuteOperationNotImplemented(operationArgs);
                }
            }
        }

        /// <summary>
        /// Error messages share one running counter, i, across all fields. For example, an empty
        /// account together with a 'Do' month outside the year gives messages numbered "1." and
        /// "2.", even though they are attached to different fields.
        /// </summary>
        private OperationResult Validation(ExecuteOperationArgs operationArgs)
        {
            var accountingTurnoverParametersDTO = metadataDTOFactory.Create<AccountingTurnoverParameters>(operationArgs, true);
            // The raw Account element text is split on ';', so "201;202*" becomes the two filters
            // "201" and "202*".
            var accountsFilters = operationArgs.Data.GetXDocument().Descendants("Account")
                .FirstOrDefault().Value.Split(';').ToList();
            int i = 0;

            // An empty account skips every filter check, but the period checks below still run.
            if (string.IsNullOrEmpty(accountingTurnoverParametersDTO.Account.Value))
            {
                i++;
                accountingTurnoverParametersDTO.Account.AddError($"{i}. Pole 'Konto/maska' nie może być puste.");
            }
            else
            {
                // Filters that fail the allowed-expression regex are reported together in one
                // message.
                var notAllowedFiltersList = accountsFilters
                    .Where(filter => !AccountFiltersConstans.AllowedFilterExpressionRegex.IsMatch(filter))
                    .ToList();
                if (notAllowedFiltersList.Any())
                {
                    i++;
                    accountingTurnoverParametersDTO.Account.AddError(notAllowedFiltersList.Count > 1 ? $"{i}. Niepoprawne konta/maska: {string.Join(", ", notAllowedFiltersList)}."
            : $"{i}. Niepoprawne konto/maska: {notAllowedFiltersList.First()}.");

                    // Rejected filters are removed before the repository lookups so they are not
                    // reported twice. Except also removes duplicate filters, but only on this
                    // path.
                    accountsFilters = accountsFilters.Except(notAllowedFiltersList).ToList();
                }

                // Plain accounts and masks are checked separately, and each kind adds at most one
                // message that lists every failing item.
                var listOfNonExistsAccount = GetListOfNonExistsAccount(accountsFilters);
                var masksWithNoAccounts = GetMasksWithNoAccounts(accountsFilters);

                if (listOfNonExistsAccount.Count > 0)
                {
                    i++;
                    accountingTurnoverParametersDTO.Account.AddError(listOfNonExistsAccount.Count > 1 ? $"{i}. Podane konta: {string.Join(", ", listOfNonExistsAccount)} nie istnieją."
                        : $"{i}. Podane konto: {listOfNonExistsAccount.First()} nie istnieje.");
                }
                if (masksWithNoAccounts.Count > 0)
                {
                    i++;
                    accountingTurnoverParametersDTO.Account.AddError(masksWithNoAccounts.Count > 1 ? $"{i}. Brak kont dla podanych wzorców: {string.Join(", ", masksWithNoAccounts)}." : $"{i}. Brak kont dla podanego wzorca: {masksWithNoAccounts.First()}.");
                }
            } 

            // The financial year whose id matches dateProvider's current year id bounds both
            // period fields.
            var currentFinancialYear = periodRepository.ReadAllFinancialYears()
                .FirstOrDefault(t => t.Id == dateProvider.GetCurrentYearId());
            // The comparison uses only year and month, so the day is ignored. For a year running
            // from month 4 of year N to month 3 of year N+1, a 'Od' in month 2 of N fails (same
            // year as the start, earlier month), while month 2 of N+1 passes.
            if (accountingTurnoverParametersDTO.PeriodFrom.Value.Year < currentFinancialYear.BeginDate.Year
                || (accountingTurnoverParametersDTO.PeriodFrom.Value.Year == currentFinancialYear.BeginDate.Year
                    && accountingTurnoverParametersDTO.PeriodFrom.Value.Month < currentFinancialYear.BeginDate.Month)
                || accountingTurnoverParametersDTO.PeriodFrom.Value.Year > currentFinancialYear.EndDate.Year
                || (accountingTurnoverParametersDTO.PeriodFrom.Value.Year == currentFinancialYear.EndDate.Year
                    && accountingTurnoverParametersDTO.PeriodFrom.Value.Month > currentFinancialYear.EndDate.Month))
            {
                i++;
                accountingTurnoverParametersDTO.PeriodFrom.AddError($"{i}. Miesiąc wskazany w polu 'Od' musi zawierać się w bieżącym roku obrachunkowym.");
            }

            if (accountingTurnoverParametersDTO.PeriodTo.Value.Year < currentFinancialYear.BeginDate.Year
                || (accountingTurnoverParametersDTO.PeriodTo.Value.Year == currentFinancialYear.BeginDate.Year
                    && accountingTurnoverParametersDTO.PeriodTo.Value.Month < currentFinancialYear.BeginDate.Month)
                || accountingTurnoverParametersDTO.PeriodTo.Value.Year > currentFinancialYear.EndDate.Year
                || (accountingTurnoverParametersDTO.PeriodTo.Value.Year == currentFinancialYear.EndDate.Year
                    && accountingTurnoverParametersDTO.PeriodTo.Value.Month > currentFinancialYear.EndDate.Month))
            {
                i++;
                accountingTurnoverParametersDTO.PeriodTo.AddError($"{i}. Miesiąc wskazany w polu 'Do' musi zawierać się w bieżącym roku obrachunkowym.");
            }

            // Unlike the year checks, this compares the full values, so days count here. The error
            // is attached to PeriodFrom only.
            if (accountingTurnoverParametersDTO.PeriodFrom.Value > accountingTurnoverParametersDTO.PeriodTo.Value)
            {
                i++;
                accountingTurnoverParametersDTO.PeriodFrom.AddError($"{i}. Początek okresu nie może być późniejszy niż koniec okresu.");
            }

            // The result comes from the DTO with all the errors attached above.
            var operationResult = metadataDTOFactory.GetResult(accountingTurnoverParametersDTO, operationArgs);
            return operationResult;
        }

        /// <summary>
        /// When the repository reports filters beyond the declared level 6, only those are returned
        /// and the existence checks are skipped. Otherwise each filter has its range-with-wildcard
        /// suffix stripped, masks are dropped, and the remaining plain accounts are returned if
        /// they do not exist in the current year.
        /// </summary>
        private List<string> GetListOfNonExistsAccount(List<string> accountFilters)
        {
            var accountFiltersOverDeclaredLevel = accountsPlanRepository.FindAccountsOverDeclaredLevel(accountFilters, 6);
            if (accountFiltersOverDeclaredLevel.Any()) return accountFiltersOverDeclaredLevel;

            // The pattern removes a hyphen, one optional character, a '*' or '?', and everything
            // after it. "201-2*" and "201-*" both become "201". "201-5" stays unchanged because no
            // wildcard follows the hyphen.
            const string pattern = "[-].?[*?].*";
            return accountFilters.Select(x => Regex.Replace(x, pattern, ""))
                .ToList()
                .Where(account => !IsItAMask(account))
                .Where(account => !accountsPlanRepository.CheckIfAccountExistInSpecificYear((int)dateProvider.GetCurrentYearId(), account))
                .ToList();
        }

        /// <summary>
        /// Keeps only masks (filters containing '*' or '?') that match no account in the current
        /// year, according to the mask validation service.
        /// </summary>
        private List<string> GetMasksWithNoAccounts(List<string> accountFilters)
        {
            return accountFilters
                .Where(mask => IsItAMask(mask))
                .Where(mask => !_accountsMaskValidationService.CheckIfMaskTargetsAnyAccountInSpecificYear((int)dateProvider.GetCurrentYearId(), mask))
                .ToList();
        }
        /// <summary>
        /// A filter counts as a mask if '*' or '?' appears anywhere in it. Null or empty strings
        /// are never masks.
        /// </summary>
        private bool IsItAMask(string mask)
        {
            return !string.IsNullOrEmpty(mask) && (mask.Contains("*") || mask.Contains("?"));
        }
        /// <summary>
        /// Builds the filter from the raw operation data string, formats it, publishes both in a
        /// unique-filter event for the turnover tree rows, and only then saves the view flags.
        /// </summary>
        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {
            XDocumentExtensions.GetXDocument(operationArgs.Data);
            metadataDTOFactory.Create<AccountingTurnoverParameters>(operationArgs, true);
            var filter = accountingTurnoversCardIndexFilterManager.Inject(operationArgs.Data.ToString());
            var formattedFilter = accountingTurnoversCardIndexFilterManager.CreateFilterStringFor(filter);

            eventAggregator.GetEvent<PubSubEvent<UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>>>().Publish(new UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>(filter, formattedFilter));
            UpdateAccountingTurnoverParametersViewSettings(operationArgs);

            // BreakOperationsSequence is false here, unlike in AfterLoad and CustomClose.
            var operationResult = new OperationResult(operationArgs, true) { BreakOperationsSequence = false };
            return operationResult;
        }

        /// <summary>
        /// Builds the filter the same way as Update but publishes a window-loaded event tagged with
        /// the parameters name instead of a filter-applied event.
        /// </summary>
        private OperationResult ExecuteAfterLoad(ExecuteOperationArgs operationArgs)
        {
            var filter = accountingTurnoversCardIndexFilterManager.Inject(operationArgs.Data.ToString());
            eventAggregator.GetEvent<PubSubEvent<UniqueWindowLoadedEvent>>().Publish(new UniqueWindowLoadedEvent(filter, accountingTurnoverParameters));

            var operationResult = new OperationResult(operationArgs, true) { BreakOperationsSequence = true };
            return operationResult;
        }

        /// <summary>
        /// Only the four inclusion flags (buffer, year-end transfers, BO, off-balance accounts) are
        /// stored here. The account and period reach the view through the filter event in
        /// ExecuteUpdate.
        /// </summary>
        private void UpdateAccountingTurnoverParametersViewSettings(ExecuteOperationArgs operationArgs)
        {
            var accountingTurnoverParametersDTO = metadataDTOFactory.Create<AccountingTurnoverParameters>(operationArgs, true);
            var settings = new AccountingTurnoverParametersViewSettings
            {
                IncludeBufferRecords = accountingTurnoverParametersDTO.Buffer.Value,
                IncludeYearEndTransfers = accountingTurnoverParametersDTO.YearEndTransfer.Value,
                IncludeBOInTurnovers = accountingTurnoverParametersDTO.IncludeBO.Value,
                IncludeOffBalanceAccounts = accountingTurnoverParametersDTO.OffBalanceAccounts.Value
            };

            accountingTurnoversCardIndexRepository.UpdateAccountingTurnoverParametersViewSettings(settings);
        }

        /// <summary>
        /// Returns an error-severity result naming the unhandled operation. ExecuteOperation uses
        /// it as its default branch.
        /// </summary>
        public OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            var errorMessage = $"Operacja '{operationArgs.OperationName}' nie jest zaimplementowana";

            return new OperationResult(operationArgs, errorMessage, MessageSeverity.Error);
        }

        /// <summary>
        /// The lookup goes through a list that GetOperations rebuilds on every call.
        /// </summary>
        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            return GetOperations(dataXPath).GetOperationByName(operationName);
        }

        /// <summary>
        /// LinkChartOfAccounts is the only operation registered with extra tags ("AppSide",
        /// "WithUI"). The others use the plain constructor.
        /// </summary>
        public IList<DataOperation> GetOperations(string dataXPath)
        {
            var result = new List<DataOperation>();
            result.Add(new DataOperation(dataXPath, "LinkChartOfAccounts", new[] { "AppSide", "WithUI" }));
            result.Add(new DataOperation(dataXPath, "Validation"));
            result.Add(new DataOperation(dataXPath, "Update"));
            result.Add(new DataOperation(dataXPath, "CustomClose"));
            result.Add(new DataOperation(dataXPath, "AfterLoad"));
            return result;
        }
        /// <summary>
        /// Each get returns a new single-item array holding the root-joined path for the parameters
        /// element.
        /// </summary>
        public static IList<string> DataXPaths
        {
            get { return new[] { XPathExtensions.JoinWithRoot(accountingTurnoverParameters) }; }
        }

        /// <summary>
        /// Passes the optional "UseLinkAction" parameter, read as an object, to the view service's
        /// account chooser. It then returns a result whose parameters set
        /// "AccountingTurnoversFocusAccount" to true, with null as the second constructor argument.
        /// </summary>
        private OperationResult LinkChartOfAccounts(ExecuteOperationArgs operationArgs)
        {
            var useLinkAction = operationArgs.GetParam<object>("UseLinkAction");
            accountingTurnoversViewUIService.ChooseAccountsFromPlan(operationArgs,useLinkAction);

            var operationResultParams = new Dictionary<string, object>();
            operationResultParams.Add("AccountingTurnoversFocusAccount", true);

            var operationResult = new OperationResult(operationArgs, null, operationResultParams);
            return operationResult;
        }
    }
}
