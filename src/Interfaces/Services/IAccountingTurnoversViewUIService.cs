using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okna parametrów obrotów kont
    /// </summary>
    public interface IAccountingTurnoversViewUIService
    {
        /// <summary>
        /// Wybór kont z planu kont do pola Konto okna parametrów
        /// </summary>
        /// <param name="operationArgs">Operacja okna parametrów</param>
        /// <param name="useLinkAction">Action&lt;OperationResult&gt;, któremu przekazywane są wybrane konta</param>
        void ChooseAccountsFromPlan(ExecuteOperationArgs operationArgs, object useLinkAction);

        /// <summary>
        /// Okno parametrów dla okna kartoteki; okno bez parametrów dostaje parametry domyślne
        /// </summary>
        void ShowAccountingTurnoversParameters(IUniqueElement uniqueElement);
    }
}
