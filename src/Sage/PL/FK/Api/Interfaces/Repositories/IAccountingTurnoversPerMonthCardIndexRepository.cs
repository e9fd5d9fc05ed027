using System.Collections.Generic;
using System.Data.SqlClient;
using Sage.PL.App.Interfaces;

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
    }
}
