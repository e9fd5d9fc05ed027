/*
 * Adds three things for the account-per-month turnover windows to the per-window XML parameter
 * store: deriving parameters from a turnovers window's parameters and an account, and producing
 * SQL function and query arguments.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer parametrów (XML) okien obrotów konta w miesiącach
    /// </summary>
    public interface IAccountingTurnoversPerMonthCardIndexFilterManager : ICardIndexFilterManager
    {
        XDocument CreateParametersFromTurnoversFor(IUniqueElement uid, XDocument turnoversParams, string account);

        object[] GetSqlFunctionParameters(IUniqueElement uid);

        IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid);
    }
}
