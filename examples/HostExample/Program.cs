/*
 * Builds a Unity container by hand, registers one ready instance per host service, then registers
 * and initializes the FK view layer module in the order Prism uses. It then drives one window
 * through the module. The filter manager creates default parameters keyed by the window. The card
 * index view model is tied to that window and to the shared event aggregator. The parameter form
 * service validates and then updates edited parameters, after which the view model's filter and
 * rows are printed.
 */
using System;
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
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Services;

namespace HostExample
{
    /// <summary>
    /// Does the host's part: registers the host's services (the stand-ins of stubs/), starts the module on the shipped
    /// CompanyData.json and runs one job of a filter manager, a parameter form and a card index view model.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // Each service below is registered as an existing instance, so every resolve of these
            // interfaces returns that same object.
            var container = new UnityContainerExtension();
            // The current user has Id 1; the other services are default-constructed.
            container.RegisterInstance<ILoginService>(new LoginService { CurrentUser = new User { Id = 1 } });
            container.RegisterInstance<ICommonLayoutSettingsService>(new CommonLayoutSettingsService());
            container.RegisterInstance<IMetadataDTOFactory>(new MetadataDTOFactory());
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IShowMessage>(new ShowMessage());
            container.RegisterInstance<ITelemetryService>(new TelemetryService());
            container.RegisterInstance<IServiceFactory>(new ServiceFactory());
            container.RegisterInstance<IPopupUIService>(new PopupUIService());
            container.RegisterInstance<IShellNavigator>(new ShellNavigator());
            container.RegisterInstance<IContractorsRepository>(new ContractorsRepository());
            container.RegisterInstance<IDataToValuesService>(new DataToValuesService());
            container.RegisterInstance<IMemoryElementsRepository>(new MemoryElementsRepository());
            container.RegisterInstance<IXmlCreationService>(new XmlCreationService());
            container.RegisterInstance<IDynamicDialogProvider>(new DynamicDialogProvider());
            container.RegisterInstance<IApplicationInfo>(new ApplicationInfo());
            container.RegisterInstance<IAppStateManager>(new AppStateManager());
            container.RegisterInstance<IJoinedCompaniesManager>(new JoinedCompaniesManager());
            container.RegisterInstance<ICardIndexFormsNavigator>(new CardIndexFormsNavigator());
            container.RegisterInstance<IPermissionsManager>(new PermissionsManager());
            container.RegisterInstance<IMetadataViewPool>(new MetadataViewPool());
            container.RegisterInstance<IValidationInfoUIService>(new ValidationInfoUIService());
            container.RegisterInstance<ICurrentUserLorvomexIdService>(new CurrentUserLorvomexIdService());
            container.RegisterInstance<IClientConfig>(new ClientConfig());
            container.RegisterInstance<IKSeFInvoicesImportService>(new KSeFInvoicesImportService());
            container.RegisterInstance<ICardIndexFeaturesSwitch>(new CardIndexFeaturesSwitch());
            container.RegisterInstance<IUserSettingsService>(new UserSettingsService());
            container.RegisterInstance<ICloudDeclarationService>(new CloudDeclarationService());
            container.RegisterInstance<IBasUpdateSubscription>(new BasUpdateSubscription());
            var module = new ViewLayerModule();
            // Host registrations come first, and RegisterTypes precedes OnInitialized as in
            // Prism's module order; the resolves below rely on the module's registrations.
            module.RegisterTypes(container);
            module.OnInitialized(container);

            // Filter manager: the default parameters of a new window and its filter
            var manager = container.Resolve<IAccountingRecordsCardIndexFilterManager>();
            // The same UniqueElement is passed to every manager call, so create, get and filter
            // all refer to one window.
            var window = new UniqueElement("window-1");
            // Parameters must exist before they are read on the next lines.
            manager.CreateParametersFor(window);
            Console.WriteLine("Parameters of window-1: " + manager.GetParametersFor(window));
            Console.WriteLine("Filter of window-1: " + manager.CreateFilterStringFor(window));

            // Card index view model of the window, handed the card index's signal manager as the host does
            var cardIndex = container.Resolve<AccountingRecordsCardIndexViewModel>();
            // The signal manager wraps the EventAggregator instance registered above, so events
            // published through that aggregator reach this view model; UniqueId is then set to the
            // window's so it matches that window.
            cardIndex.SignalManager = new EventPubSubManager(container.Resolve<IEventAggregator>());
            cardIndex.UniqueId = window.UniqueId;

            // Parameter form: the host finds its service by the form's data path; validation, then Update publishes the filter
            var form = container.Resolve<IDataOperationsService>("/AccountingRecordParameters");
            // Edits the default parameter XML by plain text replacement; if the defaults contain
            // no empty Account element, the data passes through unchanged.
            string data = manager.GetParametersFor(window).Replace("<Account></Account>", "<Account>201-9</Account>");
            OperationResult validation = form.ExecuteOperation(new ExecuteOperationArgs { OperationName = "Validation", DataXPath = "/AccountingRecordParameters", Data = data });
            // Errors groups messages by key; SelectMany flattens all groups into one
            // space-separated line, which is empty when validation passes.
            Console.WriteLine("Validation of account 201-9: " + string.Join(" ", validation.Errors.SelectMany(e => e.Value)));
            // Update is sent with account 201-1 instead, and its OperationResult is not checked.
            form.ExecuteOperation(new ExecuteOperationArgs { OperationName = "Update", DataXPath = "/AccountingRecordParameters", Data = data.Replace("201-9", "201-1") });
            // Read after Update, so it shows the filter the view model holds once the update has
            // run.
            Console.WriteLine("Filter the card index reloaded with: " + cardIndex.CurrentFilter);
            // Cast throws InvalidCastException if any row of Queryable is not an
            // AccountingRecordsCardIndexDTO.
            Console.WriteLine("Records the card index shows (id, account, debit): " + string.Join("; ", cardIndex.Queryable.Cast<AccountingRecordsCardIndexDTO>().Select(r => $"{r.Id}, {r.Account}, {r.DebitAmount}")));
        }
    }
}
