/*
 * Builds a Prism Unity container the way the host application would. It registers one instance for
 * each host service the view layer module resolves, then runs the module's registration and
 * initialization around the test's company data. Tests call Start and then resolve the module's
 * services from the returned container or inspect the registered instances. Data and Record
 * describe a small two-year company with accounts, records, opening balances and currencies. The
 * other helpers build the XML that parameter forms send, run form operations by data path, fetch
 * card index plug-ins and rows, attach signal managers, publish and collect events, and poll for
 * values set on background tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvomex.Business.Cloud.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Application;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Business.Interfaces.Dictionaries.Services;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Repositories;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.Database.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;
using Sage.PL.Subjects.Interfaces.Contractors.Services;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

// Mono 6.8's runtime now and then crashed in native code (SIGSEGV) when several test classes started at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.PL.FK.Api.ViewLayer.Tests
{
    /// <summary>
    /// Does the host's part: registers its services, loads the module and hands in the test's company data.
    /// </summary>
    internal static class TestHost
    {
        public static IContainerProvider Start(CompanyData data = null, LoginService login = null)
        {
            // Host services are registered first so they are in place when the module registers
            // its types and initializes.
            var container = new UnityContainerExtension();
            // Without a login, user Id 7 is used; the same login instance backs the layout
            // settings service.
            login = login ?? new LoginService { CurrentUser = new User { Id = 7 } };
            container.RegisterInstance<ILoginService>(login);
            container.RegisterInstance<ICommonLayoutSettingsService>(new CommonLayoutSettingsService(login));
            container.RegisterInstance<IMetadataDTOFactory>(new MetadataDTOFactory());
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IShowMessage>(new ShowMessage());
            // One telemetry instance serves both interfaces, so both resolve to the same object.
            var telemetry = new TelemetryService();
            container.RegisterInstance<ITelemetryService>(telemetry);
            container.RegisterInstance<ITelemetryLimitedService>(telemetry);
            container.RegisterInstance<IMetadataDTOGenericService>(new MetadataDTOGenericService());
            container.RegisterInstance<IEventsDispatcher>(new EventsDispatcher());
            container.RegisterInstance<IApplicationFolders>(new ApplicationFolders());
            container.RegisterInstance<IServiceFactory>(new ServiceFactory());
            container.RegisterInstance<IPopupUIService>(new PopupUIService());
            container.RegisterInstance<IShellNavigator>(new ShellNavigator());
            // The contractor checks service shares the registered repository instance.
            var contractors = new ContractorsRepository();
            container.RegisterInstance<IContractorsRepository>(contractors);
            container.RegisterInstance<IContractorChecksUIService>(new ContractorChecksUIService(contractors));
            container.RegisterInstance<ISynchronizationContextHelper>(new SynchronizationContextHelper());
            container.RegisterInstance<ICardIndexFormsNavigator>(new CardIndexFormsNavigator());
            container.RegisterInstance<IDataToValuesService>(new DataToValuesService());
            container.RegisterInstance<IMemoryElementsRepository>(new MemoryElementsRepository());
            container.RegisterInstance<IUserOperationsHistoryService>(new UserOperationsHistoryService());
            container.RegisterInstance<ICompanyDataService>(new CompanyDataService());
            container.RegisterInstance<IApplicationInfo>(new ApplicationInfo());
            container.RegisterInstance<IAppBusyUIService>(new AppBusyUIService());
            container.RegisterInstance<IJPKV7DocumentAttributesUIService>(new JPKV7DocumentAttributesUIService());
            container.RegisterInstance<IXmlCreationService>(new XmlCreationService());
            container.RegisterInstance<IDynamicDialogProvider>(new DynamicDialogProvider());
            container.RegisterInstance<IAppStateManager>(new AppStateManager());
            container.RegisterInstance<IJoinedCompaniesManager>(new JoinedCompaniesManager());
            container.RegisterInstance<IPermissionsManager>(new PermissionsManager());
            container.RegisterInstance<IMetadataViewPool>(new MetadataViewPool());
            container.RegisterInstance<IValidationInfoUIService>(new ValidationInfoUIService());
            container.RegisterInstance<ICurrentUserLorvomexIdService>(new CurrentUserLorvomexIdService());
            container.RegisterInstance<IClientConfig>(new ClientConfig());
            container.RegisterInstance<IKSeFInvoicesImportService>(new KSeFInvoicesImportService());
            container.RegisterInstance<ICardIndexFeaturesSwitch>(new CardIndexFeaturesSwitch());
            container.RegisterInstance<IUserSettingsService>(new UserSettingsService());
            container.RegisterInstance<ICloudDeclarationService>(new CloudDeclarationService());
            // The subscription is registered under both the interface and its own type, so
            // resolving either gives the same object.
            var updates = new BasUpdateSubscription();
            container.RegisterInstance<IBasUpdateSubscription>(updates);
            container.RegisterInstance(updates);
            var module = new ViewLayerModule();
            module.RegisterTypes(container);
            // The company data is registered after the module's types, so this instance is the
            // CompanyData the container resolves, and it is in place before OnInitialized runs.
            // Without data, the default two-year set is used.
            container.RegisterInstance(data ?? Data());
            module.OnInitialized(container);
            return container;
        }

        /// <summary>
        /// Years 2024 (Id 1) and 2025 (Id 2); the current year is 2025, the posting date 2025-05-20.
        /// </summary>
        public static CompanyData Data(DateTime? postingDate = null, short currentYearId = 2)
        {
            // For example, 201-1 opens year 2 with a debit of 10, then gets a debit of 100 in
            // January and a credit of 30 in February. 201-2 opens with a credit of 4 and has EUR
            // and USD records, with the USD one in the buffer. Year 1 has an accounts plan but no
            // records or balances.
            return new CompanyData
            {
                CurrentYearId = currentYearId,
                PostingDate = postingDate ?? new DateTime(2025, 5, 20),
                FinancialYears = new List<FinancialYear>
                {
                    new FinancialYear { Id = 1, Name = "2024", BeginDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 12, 31) },
                    new FinancialYear { Id = 2, Name = "2025", BeginDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) }
                },
                Currencies = new List<Currency> { new Currency { Id = 1, Shortcut = "EUR" }, new Currency { Id = 2, Shortcut = "USD" } },
                AccountsPlan = new Dictionary<short, List<string>>
                {
                    { 1, new List<string> { "201", "999" } },
                    { 2, new List<string> { "201", "201-1", "201-2", "202", "401", "401-1-1" } }
                },
                AccountingRecords = new List<AccountingRecordsCardIndexDTO>
                {
                    Record(1, "201-1", "2025-01-15", 100m, 0m),
                    Record(2, "201-1", "2025-02-10", 0m, 30m),
                    Record(3, "201-2", "2025-02-20", 50m, 0m, "EUR", 12m),
                    Record(4, "201-2", "2025-03-05", 20m, 0m, "EUR", 5m),
                    Record(5, "201-2", "2025-03-25", 0m, 8m, "USD", 2m, buffer: true),
                    Record(6, "401-1-1", "2025-04-02", 70m, 0m)
                },
                OpeningBalances = new List<OpeningBalance>
                {
                    new OpeningBalance { YearId = 2, Account = "201-1", DebitAmount = 10m },
                    new OpeningBalance { YearId = 2, Account = "201-2", CreditAmount = 4m }
                }
            };
        }

        /// <summary>
        /// Every record falls in year 2. Source is B for buffer records and K otherwise. The
        /// currency amount goes to whichever side is positive, so Record(5, ..., 0m, 8m, "USD", 2m)
        /// gets CurrencyCreditAmount 2 and CurrencyDebitAmount 0. With both sides zero, both
        /// currency amounts stay 0.
        /// </summary>
        private static AccountingRecordsCardIndexDTO Record(int id, string account, string date, decimal debit, decimal credit, string currency = "zł", decimal currencyAmount = 0m, bool buffer = false)
        {
            return new AccountingRecordsCardIndexDTO
            {
                Id = id, YearId = 2, Source = buffer ? "B" : "K", Account = account, PeriodDate = DateTime.Parse(date), DebitAmount = debit, CreditAmount = credit, Currency = currency,
                CurrencyDebitAmount = debit > 0 ? currencyAmount : 0m, CurrencyCreditAmount = credit > 0 ? currencyAmount : 0m, Buffer = buffer
            };
        }

        /// <summary>
        /// Hands the view model (or plug-in) the card index's signal manager, as the host's card index does.
        /// </summary>
        public static T Attach<T>(this IContainerProvider container, T viewModel) where T : Sage.PL.Common.Wpf.ViewModel.ViewModelBase
        {
            // Each call makes a new manager over the container's shared aggregator and returns the
            // same view model so calls can be chained.
            viewModel.SignalManager = new EventPubSubManager(container.Resolve<IEventAggregator>());
            return viewModel;
        }

        /// <summary>
        /// Waits until a value computed on a background task arrives.
        /// </summary>
        public static T Eventually<T>(Func<T> read, Func<T, bool> done)
        {
            // Reads once before testing, then polls every 20 ms for up to 10 seconds. The last
            // value is returned even if done never held, so the caller's assertion is what reports
            // a timeout.
            var until = DateTime.Now.AddSeconds(10);
            T value = read();
            while (!done(value) && DateTime.Now < until)
            {
                System.Threading.Thread.Sleep(20);
                value = read();
            }

            return value;
        }

        /// <summary>
        /// Runs an operation of the form service the host finds by the form's data path.
        /// </summary>
        public static OperationResult Execute(this IContainerProvider container, string form, string operation, string data, Dictionary<string, object> parameters = null)
        {
            // Form services are registered by name under the form's data path, for example
            // "/AccountingRecordParameters", and the same path is passed as DataXPath.
            var service = container.Resolve<IDataOperationsService>("/" + form);
            return service.ExecuteOperation(new ExecuteOperationArgs { OperationName = operation, DataXPath = "/" + form, Data = data, OperationParams = parameters });
        }

        /// <summary>
        /// The XML a turnovers parameters form sends (<paramref name="form"/> names its root); EXTCurrency closes it only when a currency is given.
        /// </summary>
        public static string TurnoverParameters(string form, string uid, string account, string periodFrom = "2025-01", string periodTo = "2025-03", string kind = "Aktywne",
            bool buffer = false, bool includeBO = true, bool offBalanceAccounts = false, string currency = null)
        {
            // Booleans are written as lower-case text, and YearEndTransfer is always false. A null
            // currency writes no EXTCurrency element, while an empty string writes an empty one.
            return $"<{form}><Uid>{uid}</Uid><Account>{account}</Account><Kind>{kind}</Kind><PeriodFrom>{periodFrom}</PeriodFrom><PeriodTo>{periodTo}</PeriodTo>" +
                $"<Buffer>{Lower(buffer)}</Buffer><IncludeBO>{Lower(includeBO)}</IncludeBO><OffBalanceAccounts>{Lower(offBalanceAccounts)}</OffBalanceAccounts><YearEndTransfer>false</YearEndTransfer>" +
                (currency == null ? string.Empty : $"<EXTCurrency>{currency}</EXTCurrency>") + $"</{form}>";
        }

        /// <summary>
        /// The XML the accounting records parameters form sends, dated by the period.
        /// </summary>
        public static string RecordParameters(string uid, string account, bool buffer, bool financialResult, bool componentsBO, bool offsetAccounts,
            string periodFrom = "2025-01-01", string periodTo = "2025-03-31", string amountFrom = "0", string amountTo = "0")
        {
            // Date and ShowRecordFeatures are fixed, the amount bounds default to "0", and the
            // four flags are written in lower case.
            return $"<AccountingRecordParameters><Uid>{uid}</Uid><Account>{account}</Account><Date>Datą okresu</Date><PeriodFrom>{periodFrom}</PeriodFrom><PeriodTo>{periodTo}</PeriodTo>" +
                $"<AmountFrom>{amountFrom}</AmountFrom><AmountTo>{amountTo}</AmountTo><Buffer>{Lower(buffer)}</Buffer><AddAmountsAccountedForFinancialResultAccount>{Lower(financialResult)}</AddAmountsAccountedForFinancialResultAccount>" +
                $"<ShowComponentsBO>{Lower(componentsBO)}</ShowComponentsBO><ShowOffsetAccounts>{Lower(offsetAccounts)}</ShowOffsetAccounts><ShowRecordFeatures>false</ShowRecordFeatures></AccountingRecordParameters>";
        }

        /// <summary>
        /// bool.ToString gives True or False, and the lower-case form is what the XML fields carry.
        /// </summary>
        private static string Lower(bool value) => value.ToString().ToLower();

        /// <summary>
        /// The card index plug-in the host registers for <typeparamref name="TRow"/> under the name of <typeparamref name="T"/>.
        /// </summary>
        public static T Plugin<TRow, T>(this IContainerProvider container) where T : ICardIndexPlugin<TRow>
        {
            // The registration name is the plug-in class's simple name. The resolved interface is
            // cast back to T, so a mismatched type throws.
            return (T)container.Resolve<ICardIndexPlugin<TRow>>(typeof(T).Name);
        }

        /// <summary>
        /// The rows the card index shows for its window.
        /// </summary>
        public static List<T> Rows<T>(CardIndexViewModel cardIndex)
        {
            // Enumerates the card index's query now, so the list is a snapshot and later changes
            // need another call.
            return cardIndex.Queryable.Cast<T>().AsEnumerable().ToList();
        }

        /// <summary>
        /// Publishes an event's payload as the module's senders do.
        /// </summary>
        public static void Publish<T>(this IContainerProvider container, T payload)
        {
            // Any subscriber to PubSubEvent of the same payload type receives it.
            container.Resolve<IEventAggregator>().GetEvent<PubSubEvent<T>>().Publish(payload);
        }

        /// <summary>
        /// The payloads of an event published from now on.
        /// </summary>
        public static List<T> Published<T>(this IContainerProvider container)
        {
            // Call this before the action under test, since only later publishes are collected. By
            // default Prism holds this subscription weakly, so it lasts only as long as the
            // returned list is still referenced.
            var payloads = new List<T>();
            container.Resolve<IEventAggregator>().GetEvent<PubSubEvent<T>>().Subscribe(payloads.Add);
            return payloads;
        }
    }
}
