/*
 * Handles the operations of the monthly accounting turnover parameters form, which is bound to a
 * single data path under the root. A caller can ask whether an operation name is supported, run
 * it, or list the operations the form offers. Validation rebuilds the parameters object from the
 * form data, checks the account list and both months against the current financial year, and
 * returns the DTO with errors attached. Update turns the same data into a filter, saves four view
 * flags through the settings repository, and publishes the filter through Prism's event
 * aggregator. Chart-of-accounts linking is passed to the view service, and a custom close only
 * ends the operation sequence.
 */
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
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
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.Navigation.Interfaces.Parameters;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    /// <summary>
    /// Supports the four operations named in CanExecuteOperation; GetOperations lists the same four
    /// by name.
    /// </summary>
    public class AccountingTurnoverPerMonthParametersDataOperationsUIService : IDataOperationsService
    {
        /// <summary>
        /// Receives the four include flags that the Update operation saves.
        /// </summary>
        private IAccountingTurnoversPerMonthCardIndexSettingsRepository accountingTurnoversPerMonthCardIndexRepository;
        private IAccountingTurnoversPerMonthCardIndexFilterManager accountingTurnoversPerMonthCardIndexFilterManager;
        private IEventAggregator eventAggregator;
        private readonly IPeriodRepository periodRepository;
        private readonly IDateProvider dateProvider;
        private readonly IMetadataDTOFactory metadataDTOFactory;
        private IAccountsPlanRepository accountsPlanRepository;
        private IAccountingTurnoversPerMonthViewUIService accountingTurnoversPerMonthViewUIService;
        /// <summary>
        /// Root element name, joined with the root in DataXPaths to give the single path this
        /// service serves.
        /// </summary>
        const string accountingTurnoverPerMonthParameters = "AccountingTurnoverPerMonthParameters";

        public AccountingTurnoverPerMonthParametersDataOperationsUIService(
            IAccountingTurnoversPerMonthCardIndexSettingsRepository accountingTurnoversPerMonthCardIndexRepository,
            IAccountingTurnoversPerMonthCardIndexFilterManager accountingTurnoversPerMonthCardIndexFilterManager,
            IEventAggregator eventAggregator,
            IPeriodRepository periodRepository,
            IDateProvider dateProvider,
            IMetadataDTOFactory metadataDTOFactory,
            IAccountsPlanRepository accountsPlanRepository,
            IAccountingTurnoversPerMonthViewUIService accountingTurnoversPerMonthViewUIService)

        {
            this.accountingTurnoversPerMonthCardIndexRepository = accountingTurnoversPerMonthCardIndexRepository;
            this.accountingTurnoversPerMonthCardIndexFilterManager = accountingTurnoversPerMonthCardIndexFilterManager;
            this.eventAggregator = eventAggregator;
            this.periodRepository = periodRepository;
            this.dateProvider = dateProvider;
            this.metadataDTOFactory = metadataDTOFactory;
            this.accountsPlanRepository = accountsPlanRepository;
            this.accountingTurnoversPerMonthViewUIService = accountingTurnoversPerMonthViewUIService;
        }

        /// <summary>
        /// Returns true only for the four operation names that ExecuteOperation handles; any other
        /// name gives false.
        /// </summary>
        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            switch (operationArgs.OperationName)
            {
                case "LinkChartOfAccounts":
                case "Update":
                case "Validation":
                case "CustomClose":
                    return new OperationResult(operationArgs, true);
                default:
                    return new OperationResult(operationArgs, false);
            }
        }

        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // Every branch, including the not-implemented fallback, runs inside this
            // OperationContext, which is disposed as soon as the branch returns.
            using (var operationContext = new OperationContext())
            {
                switch (operationArgs.OperationName)
                {
                    case "LinkChartOfAccounts":
                        return LinkChartOfAccounts(operationArgs);

                    case "Update":
                        return ExecuteUpdate(operationArgs);

                    case "Validation":
                        return this.Validation(operationArgs);

                    case "CustomClose":
                        // Closing only reports success and sets BreakOperationsSequence, with no
                        // validation or saving.
                        var resultClose = new OperationResult(operationArgs, true);
                        resultClose.BreakOperationsSequence = true;
                        return resultClose;

                    default:
                        return ExecuteOperationNotImplemented(operationArgs);
                }
            }
        }

        /// <summary>
        /// Each error text begins with a running number shared across all fields. With an empty
        /// account and a reversed period, the account error is "1." and the period error is "2.".
        /// </summary>
        private OperationResult Validation(ExecuteOperationArgs operationArgs)
        {
            var complexType = this.metadataDTOFactory.Create<AccountingTurnoverPerMonthParameters>(operationArgs, true);
            // The unknown-account lookup runs even when the Account field is empty, so both
            // account errors can appear together.
            var accounts = this.GetListOfNonExistsAccount(operationArgs);

            int i = 0;
            if (string.IsNullOrEmpty(complexType.Account.Value))
            {
                i++;
                complexType.Account.AddError($"{i}. Pole 'Konto' nie może być puste.");
            }

            if (accounts.Count > 0)
            {
                i++;
                // The message wording depends on the count: one unknown account gets the singular
                // message, two or more are joined with ", " in the plural message.
                complexType.Account.AddError(accounts.Count > 1
                    ? $"{i}. Podane konta: {string.Join(", ", accounts)} nie istnieją."
                    : $"{i}. Podane konto: {accounts.First()} nie istnieje.");
            }

            // The current financial year is found by matching its Id with the year id from the
            // date provider, and it supplies the begin and end months for both range checks.
            FinancialYear currentFinancialYear = this.periodRepository.ReadAllFinancialYears().FirstOrDefault<FinancialYear>((t) => { return t.Id == this.dateProvider.GetCurrentYearId(); });
            // Only the year and month are compared, so any day inside a boundary month passes. For
            // a year from July 2023 to June 2024, May 2023 fails the begin test (same year, month
            // 5 < 7), and August 2024 fails the end test (same year, month 8 > 6).
            if (complexType.PeriodFrom.Value.Year < currentFinancialYear.BeginDate.Year ||
                    complexType.PeriodFrom.Value.Year == currentFinancialYear.BeginDate.Year && complexType.PeriodFrom.Value.Month < currentFinancialYear.BeginDate.Month ||
                    complexType.PeriodFrom.Value.Year > currentFinancialYear.EndDate.Year ||
                    complexType.PeriodFrom.Value.Year == currentFinancialYear.EndDate.Year && complexType.PeriodFrom.Value.Month > currentFinancialYear.EndDate.Month)
            {
                i++;
                complexType.PeriodFrom.AddError($"{i}. Miesiąc wskazany w polu 'Od' musi zawierać się w bieżącym roku obrachunkowym.");
            }

            if (complexType.PeriodTo.Value.Year < currentFinancialYear.BeginDate.Year ||
                    complexType.PeriodTo.Value.Year == currentFinancialYear.BeginDate.Year && complexType.PeriodTo.Value.Month < currentFinancialYear.BeginDate.Month ||
                    complexType.PeriodTo.Value.Year > currentFinancialYear.EndDate.Year ||
                    complexType.PeriodTo.Value.Year == currentFinancialYear.EndDate.Year && complexType.PeriodTo.Value.Month > currentFinancialYear.EndDate.Month)
            {
                i++;
                complexType.PeriodTo.AddError($"{i}. Miesiąc wskazany w polu 'Do' musi zawierać się w bieżącym roku obrachunkowym.");
            }

            // Unlike the range checks, this compares the whole values, and the error is attached
            // to PeriodFrom, not PeriodTo.
            if (complexType.PeriodFrom.Value > complexType.PeriodTo.Value)
            {
                i++;
                complexType.PeriodFrom.AddError($"{i}. Początek okresu nie może być późniejszy niż koniec okresu.");
            }

            return metadataDTOFactory.GetResult(complexType, operationArgs);
        }

        /// <summary>
        /// Returns the account codes that should be reported as missing; an empty list means every
        /// code passed.
        /// </summary>
        private List<string> GetListOfNonExistsAccount(ExecuteOperationArgs operationArgs)

        {
            var xDoc = operationArgs.Data.GetXDocument();

            // The Account field holds several codes separated by ';', so "201;202;" becomes "201",
            // "202" and an empty entry.
            List<string> filterAccounts = xDoc.Descendants("Account").FirstOrDefault().Value.Split(';').ToList();

            // If the repository returns any accounts for level 6, only those are reported and the
            // per-year check is skipped.
            var nonexistsAccounts = this.accountsPlanRepository.FindAccountsOverDeclaredLevel(filterAccounts, 6);

            if (nonexistsAccounts.Any())
                return nonexistsAccounts;

            // sprawdzanie czy podane konto istnieje w danym roku
            var accountsNotInYear = filterAccounts.Where<string>(account => !string.IsNullOrEmpty(account)).Where<string>(account => !this.accountsPlanRepository.CheckIfAccountExistInSpecificYear((int)this.dateProvider.GetCurrentYearId(), account)).ToList<string>();

            // Holds the non-empty codes that the repository does not find in the current year.
            return accountsNotInYear;
        }

        /// <summary>
        /// Update does not validate; it relies on Validation having run earlier in the operation
        /// sequence.
        /// </summary>
        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {
            var xDoc = operationArgs.Data.GetXDocument();

            metadataDTOFactory.Create<AccountingTurnoverPerMonthParameters>(operationArgs, true);

            // The filter manager receives the raw form data as a string, gives back the unique
            // element, and then builds the filter string from that element.
            IUniqueElement uniqueElement = accountingTurnoversPerMonthCardIndexFilterManager.Inject(operationArgs.Data.ToString());
            string filterValue = accountingTurnoversPerMonthCardIndexFilterManager.CreateFilterStringFor(uniqueElement);

            // The view flags are saved before the event is published, so the stored settings have
            // already changed when subscribers receive the new filter.
            this.UpdateAccountingTurnoverPerMonthParametersViewSettings(operationArgs);

            eventAggregator.GetEvent<PubSubEvent<UniqueFilterAppliedEvent<AccountingTurnoversPerMonthCardIndexDTO>>>().Publish(
                new UniqueFilterAppliedEvent<AccountingTurnoversPerMonthCardIndexDTO>(uniqueElement, filterValue));

            var result = new OperationResult(operationArgs, true);
            // BreakOperationsSequence is set after a successful update, the same as for
            // CustomClose.
            result.BreakOperationsSequence = true;
            return result;
        }

        /// <summary>
        /// Copies the four include flags from a fresh parameters DTO into a new view settings
        /// object and hands it to the repository.
        /// </summary>
        private void UpdateAccountingTurnoverPerMonthParametersViewSettings(ExecuteOperationArgs operationArgs)
        {
            var parameters = this.metadataDTOFactory.Create<AccountingTurnoverPerMonthParameters>(operationArgs, true);

            var settings = new AccountingTurnoverPerMonthParametersViewSettings()
            {
                IncludeBufferRecords = parameters.Buffer.Value,
                IncludeYearEndTransfers = parameters.YearEndTransfer.Value,
                IncludeBOInTurnovers = parameters.IncludeBO.Value,
                IncludeOffBalanceAccounts = parameters.OffBalanceAccounts.Value
            };

            this.accountingTurnoversPerMonthCardIndexRepository.UpdateAccountingTurnoverPerMonthParametersViewSettings(settings);
        }

        /// <summary>
        /// Returns a warning result naming the operation. It is used for any name that
        /// ExecuteOperation does not recognise.
        /// </summary>
        public OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            return new OperationResult(
                operationArgs,
                message: "Operacja '" + operationArgs.OperationName + "' nie jest zaimplementowana",
                messageSeverity: MessageSeverity.Warning);
        }

        /// <summary>
        /// Builds a new operation list on each call and looks up the name in it.
        /// </summary>
        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            return this.GetOperations(dataXPath).GetOperationByName(operationName);
        }

        public IList<DataOperation> GetOperations(string dataXPath)
        {
            // The list is rebuilt on each call, in this order: LinkChartOfAccounts, Validation,
            // Update, CustomClose.
            List<DataOperation> list = new List<DataOperation>();
            // Only the linking operation carries the "AppSide" and "WithUI" flags.
            list.Add(new DataOperation(dataXPath, "LinkChartOfAccounts", new string[]
            {
                "AppSide",
                "WithUI"
            }));
            list.Add(new DataOperation(dataXPath, "Validation"));
            list.Add(new DataOperation(dataXPath, "Update"));
            list.Add(new DataOperation(dataXPath, "CustomClose"));
            return list;
        }

        /// <summary>
        /// Returns a new one-element array on each read, built from the root and the constant
        /// element name.
        /// </summary>
        public static IList<string> DataXPaths
        {
            get
            {
                return new string[]
                {
                    XPathExtensions.JoinWithRoot(new object[]
                    {
                        accountingTurnoverPerMonthParameters
                    })
                };
            }
        }



        OperationResult LinkChartOfAccounts(ExecuteOperationArgs operationArgs)
        {
            // The UseLinkAction parameter is read as a plain object and passed on to the view
            // service unchanged.
            object UseLinkAction = operationArgs.GetParam<object>("UseLinkAction");
            this.accountingTurnoversPerMonthViewUIService.ChooseAccountsFromPlan(operationArgs, UseLinkAction);
            // The extra "AccountingTurnoversPerMonthFocusAccount" entry set to true goes back with
            // the result after accounts are chosen from the plan.
            return new OperationResult(operationArgs, null, new Dictionary<string, object>
            {
                {
                    "AccountingTurnoversPerMonthFocusAccount",
                    true
                }
            });
        }
    }
}
