using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Parametry funkcji SQL obrotów kont, wyznaczane z parametrów okna
    /// </summary>
    public interface IAccountingTurnoverFunctionParameters
    {
        void Initialize(AccountingTurnoverParameters parameters);

        object[] GetSqlFunctionParameters();
    }
}
