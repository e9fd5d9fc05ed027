using System.Collections.Generic;
using System.Data.SqlClient;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium kartoteki obrotów miesięcznych
    /// </summary>
    public interface IAccountingTurnoversPerMonthCardIndexRepository
    {
        /// <summary>
        /// Parametry funkcji obrotów miesięcznych okna (parametry zapytania menadżera filtra)
        /// </summary>
        IEnumerable<SqlParameter> GetSqlFunctionDbParameters(IUniqueElement uniqueElement);

        /// <summary>
        /// Wiersze kartoteki (funkcja kartoteki): miesiące okresu z obrotami konta (i jego analityk), obrotami narastająco i saldem
        /// </summary>
        /// <param name="functionParameters">Parametry funkcji okna z menadżera filtra obrotów miesięcznych; brak - brak wierszy</param>
        IEnumerable<AccountingTurnoversPerMonthCardIndexDTO> ReadTurnoversPerMonth(object[] functionParameters);
    }
}
