/*
 * Runs the account-marker windows: the parameters popup, the JPK marker dialog and the account
 * note dialog. The parameters popup is opened through the popup service. Hide and restore find it
 * again by searching the application's WPF windows for the same name. The marker dialog path
 * builds a view model from the caller's account arguments and the current-year JPK_KR_PD settings,
 * shows it modally and returns the chosen marker ids. AssignMarkersToAccounts writes a given
 * marker triple, and the note dialog reads and saves notes, both through the same tree repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AutoMapper;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.Views;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna znaczników kont: parametry (okno WPF o nazwie "AccountsMarkersParameters"), wybór i nadawanie znaczników JPK, notatki kont
    /// </summary>
    public class AccountsMarkersViewUIService : IAccountsMarkersViewUIService
    {
        /// <summary>
        /// This one constant feeds the popup key, the popup Name, the "/"-prefixed key of the data
        /// operations service and the Window.Name that ParametersWindow matches against.
        /// </summary>
        private const string ParametersWindowName = "AccountsMarkersParameters";

        private readonly IPopupUIService popupUIService;
        private readonly IContainerProvider container;
        private readonly IShowMessage showMessage;
        private readonly IShellNavigator shellNavigator;
        private readonly IAccountsMarkersTreeCardIndexRepository repository;
        private readonly IMapper mapper;
        private readonly IMetadataDTOFactory metadataDTOFactory;
        private readonly IMetadataDTOGenericService metadataDTOService;
        private readonly IDateProvider dateProvider;

        public AccountsMarkersViewUIService(IPopupUIService popupUIService, IContainerProvider container, IShowMessage showMessage, IShellNavigator shellNavigator,
            IAccountsMarkersTreeCardIndexRepository repository, IFactory<IMapper> mapperFactory, IMetadataDTOFactory metadataDTOFactory,
            IMetadataDTOGenericService metadataDTOService, IDateProvider dateProvider)
        {
            this.popupUIService = popupUIService;
            this.container = container;
            this.showMessage = showMessage;
            this.shellNavigator = shellNavigator;
            this.repository = repository;
            // The mapper is taken from the factory once and reused for every mapping. The class is
            // registered as a singleton, so this one mapper serves its whole lifetime.
            this.mapper = mapperFactory.Get();
            this.metadataDTOFactory = metadataDTOFactory;
            this.metadataDTOService = metadataDTOService;
            this.dateProvider = dateProvider;
        }

        public void HideAccountsMarkersParametersWindow()
        {
            // Does nothing when no parameters window is found, since ParametersWindow then returns
            // null.
            ParametersWindow()?.Hide();
        }

        public void RestoreAccountsMarkersParametersWindow()
        {
            // Shows the window found by name again, and does nothing when no such window exists.
            ParametersWindow()?.Show();
        }

        public void ShowAccountsMarkersParameters(AccountsMarkersParameters parameters)
        {
            // A null argument opens the popup with the XML of a new, default
            // AccountsMarkersParameters. The data operations service is resolved by the key
            // "/AccountsMarkersParameters".
            this.popupUIService.Show(
                ParametersWindowName,
                new PopupServicePresentationArgs { Title = "Parametry znaczników JPK_KR_PD", Name = ParametersWindowName, IsSingleInstanceWindow = true },
                new PopupServiceArgs
                {
                    InitialData = (parameters ?? new AccountsMarkersParameters()).Xml,
                    DataOperationsService = this.container.Resolve<IDataOperationsService>("/" + ParametersWindowName),
                    PossibleButtons = PossibleResults.OkCancel
                });
        }

        /// <summary>
        /// Znaczników KR nie nadaje się elementom słowników i kartotek, a znacznika PD kontom nieujmowanym w podatku
        /// </summary>
        public bool CheckCanAssignMarkersToAccountsAndShowMessages(List<AccountMarkersAvailabilityArgs> accounts, JpkMarkersType jpkMarkersType)
        {
            // For type OC, an account is refused when it has a dictionary ancestor. For any other
            // type, it is refused when it is a non-tax account. Example: OC with A (dictionary
            // ancestor) and B gives refused = [A].
            List<string> refused = accounts.Where(a => jpkMarkersType == JpkMarkersType.OC ? a.HasDictionaryAncestor : a.NonTaxAccount).Select(a => a.Account).ToList();
            // An empty input list also ends here, returning true with no message.
            if (refused.Count == 0)
            {
                return true;
            }

            // The message lists every refused account joined by ", ". For example, refused [A, C]
            // appends "A, C".
            this.showMessage.ShowError(jpkMarkersType == JpkMarkersType.OC
                ? "Znaczników Znacznik1 i Znacznik2 nie nadaje się elementom słowników i kartotek: " + string.Join(", ", refused)
                : "Znacznika PD nie nadaje się kontom nieujmowanym w podatku: " + string.Join(", ", refused));
            return false;
        }

        public (bool assignMarkers, string id1, string id2, string idPd) ShowAccountJpkMarkersDialog(bool isPD, AccountsArgs accountsArgs)
        {
            AccountJpkMarkersViewModel viewModel = this.CreateAccountJpkMarkersViewModel(isPD, accountsArgs);
            // ShowDialog returns bool?, and both false and null are treated as cancel.
            if (this.ShowAccountJpkMarkersView(viewModel) != true)
            {
                return (false, null, null, null);
            }

            // The selections are read from the view model after the modal dialog has returned.
            return (true, viewModel.SelectedKRMarker1, viewModel.SelectedKRMarker2, viewModel.SelectedPDMarker);
        }

        public (string jpkMarkerKR1, string jpkMarkerKR2, string jpkMarkerPD) AssignMarkersToAccounts(List<AccountsMarkersTreeRow> rows, int balanceArrangementId,
            int profitAndLossArrangementId, (string id1, string id2, string idPd) markers, bool withChildAccounts)
        {
            // Select is lazy, so each row is mapped to AccountWithArrangementsDTO only as the
            // repository enumerates the sequence. The marker triple is returned as given,
            // converted positionally to the KR1, KR2 and PD names.
            this.repository.AssignMarkers(rows.Select(r => this.mapper.Map<AccountWithArrangementsDTO>(r)), markers.id1, markers.id2, markers.idPd, withChildAccounts);
            return markers;
        }

        public (bool result, string note, bool important) ShowAccountMarkerNoteDialog(short yearId, string account, int accountId, string title)
        {
            (string note, bool isImportant) = this.repository.ReadNote(yearId, accountId);
            // The dialog starts from the stored note and flag. On cancel it returns them unchanged
            // with result false.
            var result = NoteDialog.Show(this.popupUIService, this.metadataDTOFactory, title, note, isImportant);
            if (result.result)
            {
                // Saving only on OK means a cancelled dialog never writes to the repository.
                this.repository.SaveNote(yearId, accountId, result.note, result.isImportant);
            }

            // The NoteDialog tuple converts positionally to (result, note, important).
            return result;
        }

        /// <summary>
        /// Model okna znaczników JPK dla kont: rodzaj znaczników (PD, Znacznik1 albo, dla kont dwustronnych, oba znaczniki KR),
        /// typ jednostki i kont, bieżące znaczniki i nadpisywanie znaczników KR z ustawień JPK_KR_PD; listy znaczników wczytuje w tle
        /// </summary>
        internal AccountJpkMarkersViewModel CreateAccountJpkMarkersViewModel(bool isPD, AccountsArgs accountsArgs)
        {
            // Settings are read for the current year id with the module code as an extra key. If
            // nothing is read, settings stays null and the override check below yields false.
            this.metadataDTOService.Read(out JPK_KR_PD_Settings settings, this.dateProvider.GetCurrentYearId(),
                new Dictionary<string, object> { ["ModuleCode"] = Api.Interfaces.ApplicationInfo.ModuleCode });
            var viewModel = this.container.Resolve<AccountJpkMarkersViewModel>();
            // Worked cases: isPD true gives PD whatever the subtype. isPD false with
            // AccountSubtype 2 gives Position2. isPD false with subtype 0 gives Position1.
            viewModel.MarkerType = isPD ? JpkMarkerType.PD : accountsArgs.AccountSubtype != 0 ? JpkMarkerType.Position2 : JpkMarkerType.Position1;
            viewModel.UnitType = accountsArgs.UnitType;
            viewModel.AccountType = accountsArgs.AccountType;
            // False both when settings is null and for any override value other than true.
            viewModel.IsKRMarkersOverrideEnabled = settings?.OverrideKRMarkers.Value == true;
            viewModel.InitialAccountMarkerKR1 = accountsArgs.JpkMarkerKR1;
            viewModel.InitialAccountMarkerKR2 = accountsArgs.JpkMarkerKR2;
            viewModel.InitialAccountMarkerPD = accountsArgs.JpkMarkerPD;
            viewModel.Position1Description = accountsArgs.Position1Description;
            viewModel.Position2Description = accountsArgs.Position2Description;
            // Accounts are joined for display, so ["200", "201"] becomes "200, 201".
            viewModel.ProvidedAccountsText = string.Join(", ", accountsArgs.Accounts);
            viewModel.ProvidedAccountsSubtype = (short)accountsArgs.AccountSubtype;
            viewModel.SelectedAccounts = accountsArgs.Rows;
            // Called last, after every input above has been set on the view model.
            viewModel.LoadCollection();
            return viewModel;
        }

        private bool? ShowAccountJpkMarkersView(AccountJpkMarkersViewModel viewModel)
        {
            // A new view is built on each call, with the layout settings service resolved from the
            // container.
            var view = new AccountJpkMarkersView(viewModel, this.container.Resolve<ILayoutSettingsService>(), this.showMessage);
            // Shown modally through the shell navigator, and its bool? result decides the outcome
            // in ShowAccountJpkMarkersDialog.
            return this.shellNavigator.ShowDialog(view, "Znaczniki JPK_KR_PD", WindowLayoutType.Optimal);
        }

        private static Window ParametersWindow()
        {
            // With no current WPF Application, the empty WindowCollection makes the loop run zero
            // times and null is returned.
            foreach (Window window in Application.Current?.Windows ?? new WindowCollection())
            {
                // The first window whose Name matches is returned.
                if (window.Name == ParametersWindowName)
                    return window;
            }

            return null;
        }
    }
}
