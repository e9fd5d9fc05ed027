using System;
using System.Collections.Generic;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okno parametrów kartoteki: jego otwarcie dla okna kartoteki i wybór kont z planu kont do pola Konto
    /// (konta wpisywane rozdzielone ';')
    /// </summary>
    public abstract class AccountsPlanChooserUIService
    {
        private readonly IFkNavigator fkNavigator;

        /// <summary>
        /// Ścieżka pola Konto okna parametrów
        /// </summary>
        private readonly string accountXPath;

        /// <summary>
        /// Nazwa (korzeń danych) okna parametrów
        /// </summary>
        private readonly string parametersName;

        /// <summary>
        /// Tytuł okna parametrów
        /// </summary>
        private readonly string title;

        private readonly ICardIndexFilterManager filterManager;
        private readonly IPopupUIService popupUIService;
        private readonly IContainerProvider container;

        /// <param name="fkNavigator">Nawigacja FK</param>
        /// <param name="parametersName">Nazwa (korzeń danych) okna parametrów</param>
        /// <param name="title">Tytuł okna parametrów</param>
        /// <param name="filterManager">Menadżer parametrów okien kartoteki</param>
        protected AccountsPlanChooserUIService(IFkNavigator fkNavigator, string parametersName, string title,
            ICardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
        {
            this.fkNavigator = fkNavigator;
            this.accountXPath = XPathExtensions.JoinWithRoot(parametersName, "Account");
            this.parametersName = parametersName;
            this.title = title;
            this.filterManager = filterManager;
            this.popupUIService = popupUIService;
            this.container = container;
        }

        /// <summary>
        /// Okno parametrów dla okna kartoteki; okno bez parametrów dostaje parametry domyślne
        /// </summary>
        protected void ShowParameters(IUniqueElement uniqueElement)
        {
            if (!this.filterManager.ContainsParametersFor(uniqueElement))
            {
                this.filterManager.CreateParametersFor(uniqueElement);
            }

            this.popupUIService.Show(
                this.parametersName,
                new PopupServicePresentationArgs { Title = this.title, Name = this.parametersName, IsSingleInstanceWindow = true },
                new PopupServiceArgs
                {
                    InitialData = this.filterManager.GetParametersFor(uniqueElement),
                    DataOperationsService = this.container.Resolve<IDataOperationsService>("/" + this.parametersName),
                    PossibleButtons = PossibleResults.OkCancel
                });
        }

        public void ChooseAccountsFromPlan(ExecuteOperationArgs operationArgs, object useLinkAction)
        {
            if (useLinkAction is Action<OperationResult> resultAction)
            {
                this.fkNavigator.ChooseAccountsFromPlan(this, (yearId, accounts) =>
                    resultAction(new OperationResult(operationArgs, new Dictionary<string, object> { { this.accountXPath, string.Join(";", accounts) } })), null);
            }
        }
    }
}
