using System;
using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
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

        /// <param name="fkNavigator">Nawigacja FK</param>
        /// <param name="parametersName">Nazwa (korzeń danych) okna parametrów</param>
        protected AccountsPlanChooserUIService(IFkNavigator fkNavigator, string parametersName)
        {
            this.fkNavigator = fkNavigator;
            this.accountXPath = XPathExtensions.JoinWithRoot(parametersName, "Account");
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
