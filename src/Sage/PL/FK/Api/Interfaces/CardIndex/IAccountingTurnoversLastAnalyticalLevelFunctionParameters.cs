using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Parametry funkcji SQL obrotów na ostatnim poziomie analityki, wyznaczane z parametrów okna
    /// </summary>
    public interface IAccountingTurnoversLastAnalyticalLevelFunctionParameters
    {
        void Initialize(AccountingTurnoversLastAnalyticalLevelParameters parameters, IUniqueElement uid);

        object[] GetSqlFunctionParameters();
    }
}
