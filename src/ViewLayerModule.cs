/*
 * Registers the FK view layer in the host's Prism container, then sets up one filter function
 * after start. RegisterTypes loads the company data file and maps repositories and services, card
 * index plugins under their class names, factory-built card index view models, WPF views as named
 * object factories and parameter-form services per data path. OnInitialized hooks
 * CurrentProgramDate() to the date provider. Three helpers carry the repeated patterns: named view
 * factories, window-keyed sources and per-path form registrations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoMapper;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserOperationsHistory;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.ApplicationLayer.Services;
using Sage.PL.FK.Api.BusinessLayer.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.ApplicationLayer.Export;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.AutoMapper;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Export;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Manager;
using Sage.PL.FK.Api.ViewLayer.Metadata.Services;
using Sage.PL.FK.Api.ViewLayer.Plugins;
using Sage.PL.FK.Api.ViewLayer.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Sage.PL.FK.Api.ViewLayer.Views;
using Sage.PL.FK.Api.Interfaces.Providers;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Reports;
using Sage.PL.FK.Api.ViewLayer.Reports;
using Sage.PL.FK.Api.ViewLayer.Views.Dialogs;

namespace Sage.PL.FK.Api.ViewLayer
{
    /// <summary>
    /// Moduł warstwy widoku FK: rejestruje w kontenerze hosta klasy warstwy widoku i implementacje FK
    /// </summary>
    public class ViewLayerModule : IModule
    {
        /// <summary>
        /// Nazwa pliku danych firmy, kopiowanego obok biblioteki
        /// </summary>
        public const string CompanyDataFileName = "CompanyData.json";

        /// <summary>
        /// Only registrations happen here. The factory lambdas run later, when the host resolves
        /// them, so they resolve their own dependencies at that point.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // CodeBase, a nie Location: przy kopii w tle (shadow copy) plik danych zostaje obok oryginału biblioteki
            string dataPath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ViewLayerModule).Assembly.CodeBase).LocalPath), CompanyDataFileName);
            // The file is loaded here, during registration, and every resolve returns this one
            // loaded object.
            containerRegistry.RegisterInstance(CompanyData.Load(dataPath));

            // FK: repozytoria i usługi
            containerRegistry.RegisterSingleton<IPeriodRepository, PeriodRepository>();
            // RegisterSingleton: one shared instance per interface for the container's lifetime.
            containerRegistry.RegisterSingleton<ICurrencyRepository, CurrencyRepository>();
            // FkNavigator, the marker dialog and OnInitialized all take the current year or date
            // from this single provider.
            containerRegistry.RegisterSingleton<IDateProvider, DateProvider>();
            containerRegistry.RegisterSingleton<IQuarterOfTheYearService, QuarterOfTheYearService>();
            containerRegistry.RegisterSingleton<IAccountsPlanRepository, AccountsPlanRepository>();
            containerRegistry.RegisterSingleton<IAccountsMaskValidationService, AccountsMaskValidationService>();
            containerRegistry.RegisterSingleton<IAccountingRecordsCardIndexSettingsRepository, AccountingRecordsCardIndexSettingsRepository>();
            containerRegistry.RegisterSingleton<IAccountingRecordsCardIndexRepository, AccountingRecordsCardIndexRepository>();
            containerRegistry.RegisterSingleton<IAccountingRecordsRepository, AccountingRecordsRepository>();
            // AccountingRecordsRepository is registered again under the note interface, so both
            // interfaces resolve to that class.
            containerRegistry.RegisterSingleton<IAccountingRecordsRepositoryNote, AccountingRecordsRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversCardIndexRepository, AccountingTurnoversCardIndexRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversPerMonthCardIndexSettingsRepository, AccountingTurnoversPerMonthCardIndexSettingsRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository, AccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversLastAnalyticalLevelCardIndexRepository, AccountingTurnoversLastAnalyticalLevelCardIndexRepository>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversPerMonthCardIndexRepository, AccountingTurnoversPerMonthCardIndexRepository>();
            // Plain Register: each resolve yields a new parameters object, unlike the singletons
            // above.
            containerRegistry.Register<IAccountingTurnoverFunctionParameters, AccountingTurnoverFunctionParameters>();
            containerRegistry.Register<IAccountingTurnoversPerMonthFunctionParameters, AccountingTurnoversPerMonthFunctionParameters>();
            containerRegistry.Register<IAccountingTurnoversLastAnalyticalLevelFunctionParameters, AccountingTurnoversLastAnalyticalLevelFunctionParameters>();

            // Menadżery filtrów: jeden na moduł, przechowują parametry wszystkich okien
            containerRegistry.RegisterSingleton<IAccountingRecordsCardIndexFilterManager, AccountingRecordsCardIndexFilterManager>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversCardIndexFilterManager, AccountingTurnoversCardIndexFilterManager>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager, AccountingTurnoversLastAnalyticalLevelFilterManager>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversPerMonthCardIndexFilterManager, AccountingTurnoversPerMonthCardIndexFilterManager>();
            containerRegistry.RegisterSingleton<IDeclarationsCardIndexFilterManager, DeclarationsCardIndexFilterManager>();

            // Usługi okien
            containerRegistry.RegisterSingleton<IFkNavigator, FkNavigator>();
            // UI services are singletons too, so any fields they hold are shared by every window
            // that uses them.
            containerRegistry.RegisterSingleton<IAccountingRecordsViewUIService, AccountingRecordsViewUIService>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversViewUIService, AccountingTurnoversViewUIService>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversPerMonthViewUIService, AccountingTurnoversPerMonthViewUIService>();
            containerRegistry.RegisterSingleton<IAccountingTurnoversLastAnalyticalLevelViewUIService, AccountingTurnoversLastAnalyticalLevelViewUIService>();
            // As a singleton, AccountsMarkersViewUIService keeps the mapper it took from the
            // factory for its whole life.
            containerRegistry.RegisterSingleton<IAccountsMarkersViewUIService, AccountsMarkersViewUIService>();
            containerRegistry.RegisterSingleton<IExportParamsDialogUIService, ExportParamsDialogsUIService>();
            containerRegistry.RegisterSingleton<IAccountingRecordsCardIndexBottomPluginService, AccountingRecordsCardIndexBottomPluginService>();
            containerRegistry.RegisterSingleton<IDeclarationsCardIndexFilterTextService, DeclarationsCardIndexFilterTextService>();
            // This service resolves the frame, view and view model from the container each time it
            // opens the dialog.
            containerRegistry.RegisterSingleton<IDeclarationsFilterDialogUIService, DeclarationsFilterDialogUIService>();

            // Panele kartotek: host wyszukuje je wg typu wiersza kartoteki i nazwy
            containerRegistry.Register<ICardIndexPlugin<AccountingRecordsCardIndexDTO>, AccountingRecordsCardIndexTopPluginViewModel>(nameof(AccountingRecordsCardIndexTopPluginViewModel));
            containerRegistry.Register<ICardIndexPlugin<AccountingRecordsCardIndexDTO>, AccountingRecordsCardIndexBottomPluginViewModel>(nameof(AccountingRecordsCardIndexBottomPluginViewModel));
            containerRegistry.Register<ICardIndexPlugin<AccountingTurnoversTreeRow>, AccountingTurnoversCardIndexTopPluginViewModel>(nameof(AccountingTurnoversCardIndexTopPluginViewModel));
            containerRegistry.Register<ICardIndexPlugin<AccountingTurnoversPerMonthCardIndexDTO>, AccountingTurnoversPerMonthCardIndexTopPluginViewModel>(nameof(AccountingTurnoversPerMonthCardIndexTopPluginViewModel));
            containerRegistry.Register<ICardIndexPlugin<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>, AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginViewModel>(nameof(AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginViewModel));
            // This is the second plugin for the same row type, so only the registration name tells
            // the top and bottom panels apart.
            containerRegistry.Register<ICardIndexPlugin<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>, AccountingTurnoversLastAnalyticalLevelCardIndexBottomPluginViewModel>(nameof(AccountingTurnoversLastAnalyticalLevelCardIndexBottomPluginViewModel));

            // Obszar 3: kartoteki zapisów i obrotów na ostatnim poziomie analityki; źródło czyta wiersze funkcji kartoteki FK
            // dla parametrów zapytania, które menadżer filtrów podaje dla okna (identyfikatora źródła)
            containerRegistry.Register(typeof(AccountingRecordsCardIndexViewModel), null, c => new AccountingRecordsCardIndexViewModel
            {
                Source = WindowSource(source => c.Resolve<IAccountingRecordsCardIndexRepository>().ReadAccountingRecordsFor(
                    c.Resolve<IAccountingRecordsCardIndexFilterManager>().GetQueryParametersFor(source))),
            });
            // Same pattern as the records card index above: WindowSource makes the new source
            // object itself the key for this window's query parameters.
            containerRegistry.Register(typeof(AccountingTurnoversLastAnalyticalLevelCardIndexViewModel), null, c => new AccountingTurnoversLastAnalyticalLevelCardIndexViewModel
            {
                Source = WindowSource(source => c.Resolve<IAccountingTurnoversLastAnalyticalLevelCardIndexRepository>().ReadTurnoversLastAnalyticalLevelFor(
                    c.Resolve<IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager>().GetQueryParametersFor(source))),
            });

            // Kartoteki obrotów i obrotów miesięcznych: źródło czyta wiersze funkcji kartoteki FK dla parametrów funkcji, które menadżer filtrów podaje dla okna
            containerRegistry.Register(typeof(AccountingTurnoversCardIndexViewModel), null, c => new AccountingTurnoversCardIndexViewModel
            {
                Source = WindowSource(source => c.Resolve<IAccountingTurnoversTreeCardIndexRepository>().ReadTurnovers(
                    c.Resolve<IAccountingTurnoversCardIndexFilterManager>().GetSqlFunctionParameters(source)).Select(c.Resolve<IFactory<IMapper>>().Get().Map<AccountingTurnoversTreeRow>).ToList()),
            });
            // Per-month rows are only copied into a list. The tree turnovers above also map each
            // row to AccountingTurnoversTreeRow with a mapper taken from the factory on every
            // query.
            containerRegistry.Register(typeof(AccountingTurnoversPerMonthCardIndexViewModel), null, c => new AccountingTurnoversPerMonthCardIndexViewModel
            {
                Source = WindowSource(source => c.Resolve<IAccountingTurnoversPerMonthCardIndexRepository>().ReadTurnoversPerMonth(
                    c.Resolve<IAccountingTurnoversPerMonthCardIndexFilterManager>().GetSqlFunctionParameters(source)).ToList()),
            });

            // Widoki (WPF): nazwane wg klasy, tworzone dopiero przy otwarciu przez hosta
            RegisterView(containerRegistry, nameof(AccountingRecordsCardIndexView), c => c.Resolve<AccountingRecordsCardIndexView>());
            // nameof keeps every view key equal to its class name. The factories inside run only
            // when a view is resolved.
            RegisterView(containerRegistry, nameof(AccountingRecordsCardIndexTopPluginView), c => c.Resolve<AccountingRecordsCardIndexTopPluginView>());
            RegisterView(containerRegistry, nameof(AccountingRecordsCardIndexBottomPluginView), c => c.Resolve<AccountingRecordsCardIndexBottomPluginView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversCardIndexView), c => c.Resolve<AccountingTurnoversCardIndexView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversCardIndexTopPluginView), c => c.Resolve<AccountingTurnoversCardIndexTopPluginView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversPerMonthCardIndexView), c => c.Resolve<AccountingTurnoversPerMonthCardIndexView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversPerMonthCardIndexTopPluginView), c => c.Resolve<AccountingTurnoversPerMonthCardIndexTopPluginView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversLastAnalyticalLevelCardIndexView), c => c.Resolve<AccountingTurnoversLastAnalyticalLevelCardIndexView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversLastAnalyticalLevelBottomPluginView), c => c.Resolve<AccountingTurnoversLastAnalyticalLevelBottomPluginView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginView), c => c.Resolve<AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginView>());

            // Formularze parametrów: host wyszukuje usługę operacji po ścieżce danych formularza
            RegisterForms<IDataOperationsService, AccountingRecordParametersDataOperationsUIService>(containerRegistry, AccountingRecordParametersDataOperationsUIService.DataXPaths);
            // Each DataXPaths entry becomes its own named registration of the same implementation.
            RegisterForms<IDataOperationsService, AccountingTurnoverParametersDataOperationsUIService>(containerRegistry, AccountingTurnoverParametersDataOperationsUIService.DataXPaths);
            RegisterForms<IDataOperationsService, AccountingTurnoverPerMonthParametersDataOperationsUIService>(containerRegistry, AccountingTurnoverPerMonthParametersDataOperationsUIService.DataXPaths);
            RegisterForms<IDataOperationsService, AccountingTurnoversLastAnalyticalLevelParametersDataOperationsUIService>(containerRegistry, AccountingTurnoversLastAnalyticalLevelParametersDataOperationsUIService.DataXPaths);
            // AccountsMarkersViewUIService resolves IDataOperationsService under the key
            // "/AccountsMarkersParameters".
            RegisterForms<IDataOperationsService, AccountsMarkersParametersDataOperationsUIService>(containerRegistry, AccountsMarkersParametersDataOperationsUIService.DataXPaths);
            RegisterForms<IDataOperationsService, AccountsMarkersRPDParametersDataOperationsUIService>(containerRegistry, AccountsMarkersRPDParametersDataOperationsUIService.DataXPaths);
            RegisterForms<IDataOperationsService, AccountNoteDataOperationsUIService>(containerRegistry, AccountNoteDataOperationsUIService.DataXPaths);
            RegisterForms<IDataOperationsService, DeclarationDataOperationsUIService>(containerRegistry, DeclarationDataOperationsUIService.DataXPaths);
            // Registered under IUIMetadataService rather than IDataOperationsService, with the
            // same per-path keys.
            RegisterForms<IUIMetadataService, DeclarationParametersUIMetadataService>(containerRegistry, DeclarationParametersUIMetadataService.DataXPaths);

            // Obszar 5: drzewo obrotów (maper widoku, repozytorium drzewa, model widoku, widok i eksport)
            containerRegistry.RegisterSingleton<IFactory<IMapper>, ViewMapperFactory>();
            // The turnovers card index source and the tree view model both resolve this one
            // repository instance.
            containerRegistry.RegisterSingleton<IAccountingTurnoversTreeCardIndexRepository, AccountingTurnoversTreeCardIndexRepository>();
            // Open generic: any ILogger<T> resolves to NullLogger<T>, so log calls from these view
            // models and views are discarded.
            containerRegistry.RegisterSingleton(typeof(ILogger<>), typeof(NullLogger<>));
            // Model widoku tworzony wprost: kontener nie przegląda wtedy jego metod, których parametry (klawisze) należą do WPF
            containerRegistry.Register(typeof(IAccountingTurnoversTreeViewModel), null, c => new AccountingTurnoversTreeViewModel(c.Resolve<IFactory<IMapper>>(),
                c.Resolve<IAccountingTurnoversTreeCardIndexRepository>(), c.Resolve<IShowMessage>(), c.Resolve<ILogger<AccountingTurnoversTreeViewModel>>()));
            RegisterView(containerRegistry, nameof(AccountingTurnoversTreeCardIndexView), c => c.Resolve<AccountingTurnoversTreeCardIndexView>());
            RegisterView(containerRegistry, nameof(AccountingTurnoversTreeListCardIndexExport), c => c.Resolve<AccountingTurnoversTreeListCardIndexExport>());

            // Obszar 8: procedura OSS, limity sprzedaży wysyłkowej do UE, sprawdzanie rachunków na białej liście VAT
            containerRegistry.RegisterSingleton<IOSSProcedureDataService, OSSProcedureDataService>();
            containerRegistry.RegisterSingleton<IECBCurrencyRatesRepository, ECBCurrencyRatesRepository>();
            containerRegistry.RegisterSingleton<IEUExportLimitsRepository, EUExportLimitsRepository>();
            containerRegistry.RegisterSingleton<IOssProcedureUIService, OssProcedureUIService>();
            RegisterView(containerRegistry, nameof(OssProcedureView), c => c.Resolve<OssProcedureView>());
            RegisterView(containerRegistry, nameof(EUExportLimitsView), c => c.Resolve<EUExportLimitsView>());
            RegisterView(containerRegistry, nameof(WhiteListAccountsVerificationView), c => c.Resolve<WhiteListAccountsVerificationView>());
            RegisterView(containerRegistry, nameof(WhiteListAccountsVerification2View), c => c.Resolve<WhiteListAccountsVerification2View>());

            // Obszar 10: korespondencja kont, dokumenty bez rozrachunków, obroty rozpoczęcia; kartoteka czyta wiersze zapytania
            // z repozytorium FK dla parametrów przekazanych pod kluczem "Parameters", a jej górnym panelem jest panel zarejestrowany niżej
            containerRegistry.RegisterSingleton<IDocumentDefinitionRepository, DocumentDefinitionRepository>();
            // These repositories are registered as their own concrete types, and the source
            // queries below resolve the classes directly.
            containerRegistry.RegisterSingleton<AccountsCorrespondenceCardIndexRepository, AccountsCorrespondenceCardIndexRepository>();
            containerRegistry.RegisterSingleton<DocumentsWithoutSettlementCardIndexRepository, DocumentsWithoutSettlementCardIndexRepository>();
            containerRegistry.RegisterSingleton<OpeningTurnoversCardIndexRepository, OpeningTurnoversCardIndexRepository>();
            containerRegistry.RegisterSingleton<IOpeningTurnoversExportService, OpeningTurnoversExportService>();
            containerRegistry.Register<ICardIndexPlugin<AccountsCorrespondenceCardIndexDTO>, AccountsCorrespondenceCardIndexTopPluginViewModel>(nameof(AccountsCorrespondenceCardIndexTopPluginViewModel));
            containerRegistry.Register<ICardIndexPlugin<DocumentsWithoutSettlementCardIndexDTO>, DocumentsWithoutSettlementCardIndexTopPluginViewModel>(nameof(DocumentsWithoutSettlementCardIndexTopPluginViewModel));
            // The query casts p["Parameters"] directly, so the value under that key must be an
            // AccountsCorrespondenceParameters. The top plugin is resolved by its registration
            // name.
            containerRegistry.Register(typeof(AccountsCorrespondenceCardIndexViewModel), null, c => new AccountsCorrespondenceCardIndexViewModel
            {
                TopPlugin = c.Resolve<ICardIndexPlugin<AccountsCorrespondenceCardIndexDTO>>(nameof(AccountsCorrespondenceCardIndexTopPluginViewModel)),
                Source = new CardIndexQueryableSource { Query = p => c.Resolve<AccountsCorrespondenceCardIndexRepository>().Read((AccountsCorrespondenceParameters)p["Parameters"]) },
            });
            // Same contract, with DocumentsWithoutSettlementParameters under "Parameters".
            containerRegistry.Register(typeof(DocumentsWithoutSettlementCardIndexViewModel), null, c => new DocumentsWithoutSettlementCardIndexViewModel
            {
                TopPlugin = c.Resolve<ICardIndexPlugin<DocumentsWithoutSettlementCardIndexDTO>>(nameof(DocumentsWithoutSettlementCardIndexTopPluginViewModel)),
                Source = new CardIndexQueryableSource { Query = p => c.Resolve<DocumentsWithoutSettlementCardIndexRepository>().Read((DocumentsWithoutSettlementParameters)p["Parameters"]) },
            });
            RegisterView(containerRegistry, nameof(AccountsCorrespondenceCardIndexView), c => c.Resolve<AccountsCorrespondenceCardIndexView>());
            RegisterView(containerRegistry, nameof(AccountsCorrespondenceCardIndexTopPluginView), c => c.Resolve<AccountsCorrespondenceCardIndexTopPluginView>());
            RegisterView(containerRegistry, nameof(AccountsCorrespondenceParametersView), c => c.Resolve<AccountsCorrespondenceParametersView>());
            RegisterView(containerRegistry, nameof(DocumentsWithoutSettlementCardIndexView), c => c.Resolve<DocumentsWithoutSettlementCardIndexView>());
            RegisterView(containerRegistry, nameof(DocumentsWithoutSettlementCardIndexTopPluginView), c => c.Resolve<DocumentsWithoutSettlementCardIndexTopPluginView>());
            RegisterView(containerRegistry, nameof(DocumentsWithoutSettlementParametersView), c => c.Resolve<DocumentsWithoutSettlementParametersView>());
            RegisterView(containerRegistry, nameof(OpeningTurnoversCardIndexView), c => c.Resolve<OpeningTurnoversCardIndexView>());

            // Obszar 9: sprawozdania finansowe (silnik sprawozdań osobny dla każdej kartoteki: pamięta układ i pozycję)
            containerRegistry.Register<IBRWInfoInterface, BRWInfoService>();
            // Unlike BRWInfoService above, which is transient, the parameters, unbound-data and UI
            // services are each shared singletons.
            containerRegistry.RegisterSingleton<IFinancialStatementsParametersService, FinancialStatementsParametersService>();
            containerRegistry.RegisterSingleton<IFinancialStatementUnboundDataHandler, FinancialStatementUnboundDataHandler>();
            containerRegistry.RegisterSingleton<IFinancialStatementParametersUIService, FinancialStatementParametersUIService>();
            RegisterView(containerRegistry, nameof(FinancialStatementsCardIndexView), c => c.Resolve<FinancialStatementsCardIndexView>());

            // Obszar 11: konta niepodatkowe, zaliczka CIT, zestawienie przelewów
            containerRegistry.RegisterSingleton<INonTaxAccountsRepository, NonTaxAccountsRepository>();
            containerRegistry.RegisterSingleton<INonTaxAccountsSettingsService, NonTaxAccountsSettingsService>();
            containerRegistry.RegisterSingleton<IDeclarationDataRepository, DeclarationDataRepository>();
            containerRegistry.RegisterSingleton<IPdfReportLayout, PdfReportLayout>();
            // The report interface is closed over NonTaxAccountsParamsViewModel, and each resolve
            // gives a new report.
            containerRegistry.Register<INonTaxAccountsReport<NonTaxAccountsParamsViewModel>, NonTaxAccountsReport>();
            containerRegistry.Register<IAdvancePaymentReport, AdvancePaymentReport>();
            containerRegistry.Register<IRepSummaryBankTransferHelper, RepSummaryBankTransferHelper>();
            RegisterView(containerRegistry, nameof(NonTaxAccountsParamsView), c => c.Resolve<NonTaxAccountsParamsView>());
            RegisterView(containerRegistry, nameof(NonTaxAccountsChooseCostProfitView), c => c.Resolve<NonTaxAccountsChooseCostProfitView>());

            // Obszar 7: deklaracje i wpisy EDP
            containerRegistry.RegisterSingleton<IDeclarationsService, DeclarationsService>();
            containerRegistry.RegisterSingleton<IDeclarationPatternsRepository, DeclarationPatternsRepository>();
            containerRegistry.RegisterSingleton<IEDPCategoriesRepository, EDPCategoriesRepository>();
            // This repository singleton serves the EDP command handler's reads and can-execute
            // checks, and the entries source below.
            containerRegistry.RegisterSingleton<IEDPEntriesRepository, EDPEntriesRepository>();
            containerRegistry.RegisterSingleton<IEDPEntriesService, EDPEntriesService>();
            containerRegistry.RegisterSingleton<IEDPEntriesFromAccountingRecordsService, EDPEntriesFromAccountingRecordsService>();
            containerRegistry.RegisterSingleton<IEDPEntriesExportService, EDPEntriesExportService>();
            containerRegistry.RegisterSingleton<IContractorRepository, ContractorRepository>();
            containerRegistry.RegisterSingleton<IDocumentRepository, DocumentRepository>();
            containerRegistry.RegisterSingleton<IDeclarationsUIService, DeclarationsUIService>();
            containerRegistry.RegisterSingleton<IEDPEntriesExportUIService, EDPEntriesExportUIService>();
            // Registered as its own type so the view factory below can resolve it. As a singleton,
            // the same handler stands behind the command bindings.
            containerRegistry.RegisterSingleton(typeof(EDPEntriesUICommandsHandler), typeof(EDPEntriesUICommandsHandler));
            containerRegistry.Register<ICardIndexPlugin<DeclarationsCardIndexDTO>, DeclarationsCardIndexTopPluginViewModel>(nameof(DeclarationsCardIndexTopPluginViewModel));
            containerRegistry.Register<ICardIndexPlugin<EDPEntryCardIndexDTO>, EDPEntriesCardIndexBottomPluginViewModel>(nameof(EDPEntriesCardIndexBottomPluginViewModel));
            // Źródła kartotek deklaracji i wpisów EDP czytają deklaracje i wpisy firmy; zawęża je filtr kartoteki
            containerRegistry.Register(typeof(DeclarationsCardIndexViewModel), null, c => new DeclarationsCardIndexViewModel(c.Resolve<IDeclarationsService>())
            {
                Source = new CardIndexQueryableSource { Query = p => c.Resolve<IDeclarationsService>().ReadDeclarations() },
            });
            // The query ignores its parameters p and reads every entry each time it runs.
            containerRegistry.Register(typeof(EDPEntriesCardIndexViewModel), null, c => new EDPEntriesCardIndexViewModel
            {
                Source = new CardIndexQueryableSource { Query = p => c.Resolve<IEDPEntriesRepository>().ReadEntries() },
            });
            RegisterView(containerRegistry, nameof(DeclarationsCardIndexView), c => c.Resolve<DeclarationsCardIndexView>());
            RegisterView(containerRegistry, nameof(DeclarationsCardIndexTopPluginView), c => c.Resolve<DeclarationsCardIndexTopPluginView>());
            // The key is the literal "EdpEntriesCardIndexView", whose casing differs from the
            // class name, so the host must ask for exactly this string.
            RegisterView(containerRegistry, "EdpEntriesCardIndexView", c =>
            {
                // Command bindings are registered before the first view is created. Later calls
                // return at once because of the handler's static flag.
                c.Resolve<EDPEntriesUICommandsHandler>().Register();
                return c.Resolve<EDPEntriesCardIndexView>();
            });
            RegisterView(containerRegistry, nameof(EDPEntriesCardIndexBottomPluginView), c => c.Resolve<EDPEntriesCardIndexBottomPluginView>());
            RegisterView(containerRegistry, nameof(EDPEntriesSetCategoryView), c => c.Resolve<EDPEntriesSetCategoryView>());
            RegisterView(containerRegistry, nameof(EditEDPEntryView), c => c.Resolve<EditEDPEntryView>());

            // Obszar 12: faktury KSeF, kontrahenci, komunikaty walidacji, wylogowanie, plik XML, historia operacji
            containerRegistry.RegisterSingleton<IBookingTemplateRepository, BookingTemplateRepository>();
            containerRegistry.RegisterSingleton<IMarkerRepository, MarkerRepository>();
            containerRegistry.RegisterSingleton<IKSeFBookingTemplateService, KSeFBookingTemplateService>();
            containerRegistry.RegisterSingleton<IKSeFInvoiceBookingTemplateAssignmentService, KSeFInvoiceBookingTemplateAssignmentService>();
            containerRegistry.RegisterSingleton<IKSeFInvoicesImportUIService, FKKSeFInvoicesImportUIService>();
            containerRegistry.RegisterSingleton<IKSeFInvoiceBookingTemplateAssignmentUIService, KSeFInvoiceBookingTemplateAssignmentUIService>();
            containerRegistry.RegisterSingleton<IContractorsUIService, ContractorsUIService>();
            containerRegistry.RegisterSingleton<IFkApiValidationInfoUIService, FkApiValidationInfoUIService>();
            containerRegistry.RegisterSingleton<ILogoutService, LogoutService>();
            containerRegistry.RegisterSingleton<IPickXmlFileDialogUIService, PickXmlFileDialogUIService>();
            containerRegistry.RegisterSingleton<IUserOperationsHistoryObjectDetailsUIService, UserOperationsHistoryDetailsUIService>();

            // Obszar 6: znaczniki kont, znaczniki JPK_KR_PD i rozliczenie podatku dochodowego (RPD)
            containerRegistry.RegisterSingleton<IAccountJpkMarkersRepository, AccountJpkMarkersRepository>();
            containerRegistry.RegisterSingleton<IFKDictionaryElementsService, FKDictionaryElementsService>();
            // One instance is shared by the tree view model, the tree view and
            // AccountsMarkersViewUIService, so marker assignments and note writes all go through
            // it.
            containerRegistry.RegisterSingleton<IAccountsMarkersTreeCardIndexRepository, AccountsMarkersTreeCardIndexRepository>();
            containerRegistry.RegisterSingleton<IAccountsMarkersRPDService, AccountsMarkersRPDService>();
            containerRegistry.RegisterSingleton<IAccountsMarkersRPDUIService, AccountsMarkersRPDUIService>();
            // The top panel of the markers tree card index is keyed by its class name.
            containerRegistry.Register<ICardIndexPlugin<AccountsMarkersTreeRow>, AccountsMarkersCardIndexTopPluginViewModel>(nameof(AccountsMarkersCardIndexTopPluginViewModel));
            // Model widoku drzewa tworzony wprost (kontener nie przegląda wtedy jego metod, których parametry (klawisze) należą do WPF), z menedżerem zdarzeń
            containerRegistry.Register(typeof(AccountsMarkersTreeViewModel), null, c => new AccountsMarkersTreeViewModel(c.Resolve<IAccountsMarkersTreeCardIndexRepository>(),
                c.Resolve<IFactory<IMapper>>(), c.Resolve<IFKDictionaryElementsService>(), c.Resolve<IDateProvider>(), c.Resolve<IMetadataDTOGenericService>(),
                c.Resolve<ILogger<AccountsMarkersTreeViewModel>>(), c.Resolve<ITelemetryLimitedService>(), c.Resolve<IAccountJpkMarkersRepository>(), c.Resolve<IEventsDispatcher>())
                {
                    // Widok subskrybuje zdarzenia modelu już w konstruktorze
                    SignalManager = new EventPubSubManager(c.Resolve<IEventAggregator>())
                });
            // Built by hand with explicit dependencies. Its model comes from the factory
            // registration above, so it arrives with SignalManager already set.
            RegisterView(containerRegistry, nameof(AccountsMarkersTreeCardIndexView), c => new AccountsMarkersTreeCardIndexView(c.Resolve<AccountsMarkersTreeViewModel>(),
                c.Resolve<IAccountsMarkersTreeCardIndexRepository>(), c.Resolve<IEventAggregator>(), c.Resolve<IFactory<IMapper>>(), c.Resolve<TreeViewLayoutManagerViewModel>(),
                c.Resolve<IAccountsMarkersViewUIService>(), c.Resolve<ILogger<AccountsMarkersTreeCardIndexView>>(), c.Resolve<IShowMessage>(), c.Resolve<IApplicationInfo>(),
                c.Resolve<JpkMarkersTreeListCardIndexExport>()));
            RegisterView(containerRegistry, nameof(AccountsMarkersCardIndexTopPluginView), c => c.Resolve<AccountsMarkersCardIndexTopPluginView>());
            RegisterView(containerRegistry, nameof(AccountsMarkersRPDView), c => c.Resolve<AccountsMarkersRPDView>());
        }

        /// <summary>
        /// Prism calls this after RegisterTypes, when the IDateProvider singleton can be resolved
        /// and handed to the filter operator.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Funkcja filtrów CurrentProgramDate() podaje datę księgowania programu
            CurrentProgramDateOperator.Register(containerProvider.Resolve<IDateProvider>());
        }

        /// <summary>
        /// Widok rejestrowany jako <c>object</c> pod nazwą; fabryka (a w niej typ WPF) uruchamia się dopiero przy otwarciu widoku
        /// </summary>
        private static void RegisterView(IContainerRegistry containerRegistry, string name, Func<IContainerProvider, object> factory)
        {
            // Registered under typeof(object) with the name, so only a named resolve of object
            // reaches the factory.
            containerRegistry.Register(typeof(object), name, factory);
        }

        /// <summary>
        /// Źródło kartoteki, którego zapytanie czyta wiersze okna wskazanego samym źródłem (jego identyfikatorem)
        /// </summary>
        private static CardIndexQueryableSource WindowSource(Func<IUniqueElement, IList> read)
        {
            // The lambda captures the variable, which is assigned before Query can run, so read
            // receives the source itself and the query parameters are ignored. Each view model
            // gets a new source, so each window has its own key.
            var source = new CardIndexQueryableSource();
            source.Query = parameters => read(source);
            return source;
        }

        private static void RegisterForms<TService, TImplementation>(IContainerRegistry containerRegistry, IEnumerable<string> dataXPaths) where TImplementation : TService
        {
            // Each path gets its own named registration, and an empty path list registers nothing.
            foreach (string dataXPath in dataXPaths)
            {
                containerRegistry.Register<TService, TImplementation>(dataXPath);
            }
        }
    }
}
