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
    /// Wybór kont z planu kont do pola Konto okna parametrów; konta wpisywane rozdzielone ';'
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

        /// <param name="fkNavigator">Nawigacja FK</param>
        /// <param name="parametersName">Nazwa (korzeń danych) okna parametrów</param>
        protected AccountsPlanChooserUIService(IFkNavigator fkNavigator, string parametersName)
        {
            this.fkNavigator = fkNavigator;
            this.accountXPath = XPathExtensions.JoinWithRoot(parametersName, "Account");
            this.parametersName = parametersName;
        }

        /// <summary>
        /// Okno parametrów dla okna kartoteki; okno bez parametrów dostaje parametry domyślne
        /// </summary>
        protected void ShowParameters(IUniqueElement uniqueElement, ICardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container, string title)
        {
            if (!filterManager.ContainsParametersFor(uniqueElement))
            {
                filterManager.CreateParametersFor(uniqueElement);
            }

            popupUIService.Show(
                this.parametersName,
                new PopupServicePresentationArgs { Title = title, Name = this.parametersName, IsSingleInstanceWindow = true },
                new PopupServiceArgs
                {
                    InitialData = filterManager.GetParametersFor(uniqueElement),
                    DataOperationsService = container.Resolve<IDataOperationsService>("/" + this.parametersName),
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
