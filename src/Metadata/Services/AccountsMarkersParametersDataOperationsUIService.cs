/*
 * Serves the metadata operations of the AccountsMarkersParameters form. CanExecuteOperation admits
 * six operation names, and ExecuteOperation sends them to private handlers inside an
 * OperationContext. Validation reads the semicolon-separated Account text from the operation data.
 * It checks plain accounts against the accounts plan for the current year, checks masks (entries
 * with * or ?) through the mask validation service, and attaches numbered errors to the Account
 * field. Update and Close publish events through the Prism event aggregator instead of changing
 * data here. Choosing accounts from the plan hides this window, opens the navigator's picker, and
 * later sends the chosen accounts back on the UI dispatcher as a change to the Account path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Sage.PL.Common.Application;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Prism.Events;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    public class AccountsMarkersParametersDataOperationsUIService : IDataOperationsService
    {
        private readonly IAccountsPlanRepository _accountsPlanRepository;
        private readonly IAccountsMaskValidationService _accountsMaskValidationService;
        private readonly IDateProvider _dateProvider;
        private readonly IMetadataDTOFactory _metadataDTOFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAccountsMarkersViewUIService _accountsMarkersViewUIService;
        private readonly IFkNavigator _fkNavigator;

        /// <summary>
        /// Root element name of this form's data, shared by DataXPaths and the Account path below.
        /// </summary>
        private const string accountsMarkersParameters = "AccountsMarkersParameters";

        public AccountsMarkersParametersDataOperationsUIService(IAccountsPlanRepository accountsPlanRepository,
                IAccountsMaskValidationService accountsMaskValidationService,
                IDateProvider dateProvider,
                IMetadataDTOFactory metadataDTOFactory,
                IAccountsMarkersViewUIService accountsMarkersViewUIService,
                IEventAggregator eventAggregator,
                IFkNavigator fkNavigator
                )
        {
            _accountsPlanRepository = accountsPlanRepository;
            _accountsMaskValidationService = accountsMaskValidationService;
            _dateProvider = dateProvider;
            _metadataDTOFactory = metadataDTOFactory;
            _accountsMarkersViewUIService = accountsMarkersViewUIService;
            _eventAggregator = eventAggregator;
            _fkNavigator = fkNavigator;
        }


        /// <summary>
        /// Answers true for exactly the six names that GetOperations declares and ExecuteOperation
        /// handles; any other name yields false.
        /// </summary>
        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            switch (operationArgs.OperationName)
            {
                case OperationNames.ChooseAccountsFromPlan:                
                case OperationNames.Update:
                case OperationNames.Validation:
                case OperationNames.Close:
                case OperationNames.AfterLoad:
                case OperationNames.CustomClose:
                    return new OperationResult(operationArgs, true);
                default:
                    return new OperationResult(operationArgs, false);
            }
        }
        /// <summary>
        /// Every handled case returns from inside the using block, so the OperationContext is
        /// disposed only after the handler finishes. Unknown names get an error result from
        /// ExecuteOperationNotImplemented.
        /// </summary>
        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            using(new OperationContext())
            {
                switch (operationArgs.OperationName)
                {
                    case OperationNames.ChooseAccountsFromPlan:
                        return LinkAccountsPlan(operationArgs);
                    case OperationNames.Update:
                        return ExecuteUpdate(operationArgs);
                    case OperationNames.AfterLoad:
                        return ExecuteAfterLoad(operationArgs);
                    case OperationNames.Validation:
                        return Validation(operationArgs);
                    case OperationNames.Close:
                        return ExecuteClose(operationArgs);
                    case OperationNames.CustomClose:
                        // CustomClose does no work of its own; it only returns success with
                        // BreakOperationsSequence set, the same flag that Close and AfterLoad set.
                        return new OperationResult(operationArgs, true) { BreakOperationsSequence = true };
                    default:
                        return ExecuteOperationNotImplemented(operationArgs);
                }
            }

        }

        private OperationResult ExecuteClose(ExecuteOperationArgs operationArgs)
        {
            // Subscribers to PopupClosedEvent are notified before the result is returned.
            _eventAggregator.GetEvent<PubSubEvent<PopupClosedEvent>>().Publish(new PopupClosedEvent());
            return new OperationResult(operationArgs, true) { BreakOperationsSequence = true };
        }
        /// <summary>
        /// Runs up to three checks and adds one numbered error per failing check to Account: an
        /// empty field, entries reported as nonexistent (or over the declared level), and masks
        /// that match no account. For example, 'X; 4*', where X is missing and 4* matches nothing,
        /// gives a message starting '1.' for X and one starting '2.' for 4*.
        /// </summary>
        private OperationResult Validation(ExecuteOperationArgs operationArgs)
        {
            var accountsMarkersParameters = _metadataDTOFactory.Create<AccountsMarkersParameters>(operationArgs);
            var listOfNonExistsAccount = GetListOfNonExistsAccount(operationArgs);
            var masksWithNoAccount = GetMasksWithNoAccounts(operationArgs);
            // errorCount is incremented before each message, so numbering starts at 1 and has no
            // gaps whichever checks fail.
            int errorCount = 0;
            if (string.IsNullOrEmpty(accountsMarkersParameters.Account.Value))
            {
                errorCount++;
                accountsMarkersParameters.Account.AddError(string.Format("{0}. Pole 'Konto/maska' nie może być puste.", errorCount));
            }

            if (listOfNonExistsAccount.Count > 0)
            {
                errorCount++;
                // Uses the singular or plural message by count; several accounts are joined with
                // ', '.
                accountsMarkersParameters.Account.AddError(listOfNonExistsAccount.Count > 1 ?
                    string.Format("{0}. Podane konta: {1} nie istnieją.", errorCount, string.Join(", ", listOfNonExistsAccount)) :
                    string.Format("{0}. Podane konto: {1} nie istnieje.", errorCount, listOfNonExistsAccount.FirstOrDefault()));
            }

            if (masksWithNoAccount.Count > 0)
            {
                errorCount++;
                accountsMarkersParameters.Account.AddError(masksWithNoAccount.Count > 1
                    ? string.Format("{0}. Brak kont dla podanych wzorców: {1}.", errorCount, string.Join(", ", masksWithNoAccount))
                    : string.Format("{0}. Brak kont dla podanego wzorca: {1}.", errorCount, masksWithNoAccount.FirstOrDefault()));
            }

            return _metadataDTOFactory.GetResult(accountsMarkersParameters, operationArgs);
        }

        /// <summary>
        /// Builds the DTO from the operation data and broadcasts it in a ParametersChangedEvent for
        /// subscribers. It then returns the factory's result for the same DTO.
        /// </summary>
        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {

            var accountsMarkersParameters = _metadataDTOFactory.Create<AccountsMarkersParameters>(operationArgs);
            _eventAggregator.GetEvent<PubSubEvent<ParametersChangedEvent<AccountsMarkersParameters>>>().Publish(new ParametersChangedEvent<AccountsMarkersParameters>(accountsMarkersParameters)); ;

            return _metadataDTOFactory.GetResult(accountsMarkersParameters, operationArgs);
        }

        private OperationResult ExecuteAfterLoad(ExecuteOperationArgs operationArgs)
        {
            return new OperationResult(operationArgs, true) { BreakOperationsSequence = true };
        }
        
        /// <summary>
        /// When the repository finds any entries over the declared level (called with 6), only
        /// those are returned and the year lookup is skipped. Otherwise each non-empty, non-mask
        /// entry is looked up in the current year, and the missing ones are returned.
        /// </summary>
        private List<string> GetListOfNonExistsAccount(ExecuteOperationArgs operationArgs)
        {
            // Reads the first Account element anywhere in the data, splits its text on ';' and
            // trims each part, so 'A ; B' gives 'A' and 'B'.
            var accounts = operationArgs.Data.GetXDocument()
                .Descendants("Account")
                .FirstOrDefault()?
                .Value.Split(';').Select(x => x.Trim()).ToList();

            var accountsOverDeclaredLevel = _accountsPlanRepository.FindAccountsOverDeclaredLevel(accounts, 6);

            if (accountsOverDeclaredLevel.Any())
            {
                return accountsOverDeclaredLevel;
            }

            //Remove mask because they are validated by other method.
            accounts = accounts.Select(x => Regex.Replace(x, @"[-].?[*?].*", "")).ToList();

            // The replace above cuts a hyphen, an optional character, a following * or ?, and the
            // rest of the entry. So '100-2*' becomes '100' and is checked as a plain account,
            // while '4*' is untouched and skipped here as a mask. Empty entries, such as one after
            // a trailing ';', are skipped too.
            var result = accounts.Where(account => !string.IsNullOrEmpty(account) && !IsItAMask(account))
                .Where(account => !_accountsPlanRepository.CheckIfAccountExistInSpecificYear(_dateProvider.GetCurrentYearId(), account)).
                ToList();

            return result;
        }
        /// <summary>
        /// Parses Account the same way as GetListOfNonExistsAccount but without the hyphen
        /// trimming. It keeps only mask entries and returns those for which the mask validation
        /// service finds no account in the current year.
        /// </summary>
        private List<string> GetMasksWithNoAccounts(ExecuteOperationArgs operationArgs)
        {            
            var accounts = operationArgs.Data.GetXDocument()
                .Descendants("Account")
                .FirstOrDefault()?
                .Value.Split(';').Select(x => x.Trim()).ToList();

            var result = accounts.Where(mask => IsItAMask(mask)).Where(mask => !_accountsMaskValidationService.CheckIfMaskTargetsAnyAccountInSpecificYear(_dateProvider.GetCurrentYearId(), mask)).ToList();
            return result;
        }

        /// <summary>
        /// An entry counts as a mask only when it is non-empty and contains * or ?.
        /// </summary>
        private static bool IsItAMask(string mask)
        {
            return !string.IsNullOrEmpty(mask) && (mask.Contains("*") || mask.Contains("?"));
        }

        /// <summary>
        /// Looks the name up in a freshly built list from GetOperations, so the two always agree.
        /// </summary>
        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            return GetOperations(dataXPath).GetOperationByName(operationName);
        }

        /// <summary>
        /// Declares the six operations this service executes; only ChooseAccountsFromPlan carries
        /// the AppSide and WithUI tags. The list is rebuilt on every call.
        /// </summary>
        public IList<DataOperation> GetOperations(string dataXPath)
        {
            var result = new List<DataOperation>();
            result.Add(new DataOperation(dataXPath, namedOperationDeclarationsParameters: OperationNames.ChooseAccountsFromPlan, Tags.AppSide, Tags.WithUI));
            result.Add(new DataOperation(dataXPath, namedOperationDeclarationsParameters: OperationNames.Validation));
            result.Add(new DataOperation(dataXPath, namedOperationDeclarationsParameters: OperationNames.Update));
            result.Add(new DataOperation(dataXPath, namedOperationDeclarationsParameters: OperationNames.CustomClose));
            result.Add(new DataOperation(dataXPath, namedOperationDeclarationsParameters: OperationNames.AfterLoad));
            result.Add(new DataOperation(dataXPath, namedOperationDeclarationsParameters: OperationNames.Close));
            return result;
        }
        /// <summary>
        /// Path of the Account field under the form root, built with JoinWithRoot; it is the key
        /// under which the chosen accounts are written back.
        /// </summary>
        private static readonly string XPath_AccountsMarkersParameters_Account = new[] {accountsMarkersParameters, nameof(AccountsMarkersParameters.Account)}.JoinWithRoot();
        /// <summary>
        /// Returns a new one-element array on each get, holding the root path of this form's data.
        /// </summary>
        public static IList<string> DataXPaths
        {
            get { return new[] {accountsMarkersParameters.JoinWithRoot()}; }
        }

        /// <summary>
        /// Returns at once with the extra value AccountsMarkersFocusAccount = true. The picked
        /// accounts arrive later through the UseLinkAction callback, not in this result.
        /// </summary>
        private OperationResult LinkAccountsPlan(ExecuteOperationArgs operationArgs)
        {
            // UseLinkAction is read as object; ChooseAccountsFromPlan acts on it only if it is an
            // Action<OperationResult>.
            var action = operationArgs.GetParam<object>("UseLinkAction");
            ChooseAccountsFromPlan(operationArgs, action);
            return new OperationResult(operationArgs, null, new Dictionary<string, object>()
            {
                { "AccountsMarkersFocusAccount", true }
            });
        }

        public OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            return new OperationResult(operationArgs, string.Format(@"Operacja '{0}' nie jest zaimplementowana", operationArgs.OperationName), MessageSeverity.Error);
        }
        /// <summary>
        /// Hides the parameters window first. If useLinkAction is an Action&lt;OperationResult&gt;,
        /// it then opens the navigator's account picker with two callbacks: one turns the chosen
        /// accounts into a change of the Account field, and the other restores the window.
        /// </summary>
        public void ChooseAccountsFromPlan(ExecuteOperationArgs operationArgs, object useLinkAction)
        {
            _accountsMarkersViewUIService.HideAccountsMarkersParametersWindow();
           
            if (useLinkAction is Action<OperationResult> resultAction)
            {                            
                _fkNavigator.ChooseAccountsFromPlan(this, (int id, IList<string> list) =>
                {
                    // The selection is filtered on a thread-pool task. The continuation runs after
                    // that task, so it reads the reassigned list without entries containing 'x';
                    // for example, ['100', '2xx', '201'] becomes ['100', '201'].
                    Task.Run(() =>
                    {
                        var nonTaxAccountsSettings = new NonTaxAccountsSettings();
                        nonTaxAccountsSettings.Accounts = new List<NonTaxAccountDTO>();
                        list = list.Where(x => !x.Contains("x")).ToList();
                        nonTaxAccountsSettings.Accounts.AddRange(list.Select(x => new NonTaxAccountDTO() { Account = x }));
                    }).ContinueWith(x =>
                    {
                        Dictionary<string, object> changed = new Dictionary<string, object>();
                        // Entries are joined with "; "; the validators trim each entry after
                        // splitting on ';'.
                        var text = string.Join("; ", list);
                        if (text != null)
                        {
                            changed.Add(XPath_AccountsMarkersParameters_Account, text);

                            // The continuation runs off the UI thread, so the result callback is
                            // marshalled to the WPF dispatcher, and Invoke blocks until it has
                            // run.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The result carries only the changed Account value, for example
                                // '100; 201'.
                                resultAction.Invoke(new OperationResult(operationArgs, changed));
                            });
                        }
                    });
                },
                () =>
                {
                    // The second callback given to the navigator brings back the window hidden at
                    // the start of ChooseAccountsFromPlan.
                    _accountsMarkersViewUIService.RestoreAccountsMarkersParametersWindow();

                });
            }

        }
    }
}
