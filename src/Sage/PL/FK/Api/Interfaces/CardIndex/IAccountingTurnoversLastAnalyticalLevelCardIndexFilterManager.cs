using System;
using System.Collections.Generic;
using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer parametrów (XML) okien obrotów na ostatnim poziomie analityki
    /// </summary>
    public interface IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager : ICardIndexFilterManager
    {
        IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid);

        object[] GetSqlFunctionParameters(IUniqueElement uid);
    }
}
