using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Parametry funkcji SQL obrotów konta w miesiącach, wyznaczane z parametrów okna
    /// </summary>
    public interface IAccountingTurnoversPerMonthFunctionParameters
    {
        void Initialize(AccountingTurnoverPerMonthParameters parameters);

        object[] GetSqlFunctionParameters();
    }
}
