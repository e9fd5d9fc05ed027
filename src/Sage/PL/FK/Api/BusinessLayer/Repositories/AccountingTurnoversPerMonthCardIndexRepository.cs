using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kartoteka obrotów miesięcznych: parametry zapytania okna wg jego menadżera filtra
    /// </summary>
    public class AccountingTurnoversPerMonthCardIndexRepository : IAccountingTurnoversPerMonthCardIndexRepository
    {
        private readonly IAccountingTurnoversPerMonthCardIndexFilterManager filterManager;

        public AccountingTurnoversPerMonthCardIndexRepository(IAccountingTurnoversPerMonthCardIndexFilterManager filterManager)
        {
            this.filterManager = filterManager;
        }

        public IEnumerable<SqlParameter> GetSqlFunctionDbParameters(IUniqueElement uniqueElement)
        {
            return this.filterManager.GetQueryParametersFor(uniqueElement).Select(p => new SqlParameter("@" + p.Item1, p.Item2)).ToList();
        }
    }
}
