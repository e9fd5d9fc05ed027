using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer parametrów (XML) okien obrotów konta w miesiącach
    /// </summary>
    public interface IAccountingTurnoversPerMonthCardIndexFilterManager
    {
        XDocument CreateParametersFromTurnoversFor(IUniqueElement uid, XDocument turnoversParams, string account);

        void CreateParametersFor(IUniqueElement uid);

        bool ContainsParametersFor(IUniqueElement uid);

        string GetParametersFor(IUniqueElement uid);

        void RemoveParametersFor(IUniqueElement uid);

        void SetParametersFor(IUniqueElement uid, string parameters);

        void AddExternalParameterTo(IUniqueElement uid, string key, string value);

        IUniqueElement Inject(string parameters);

        string CreateFilterStringFor(IUniqueElement uid);

        object[] GetSqlFunctionParameters(IUniqueElement uid);

        IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid);
    }
}
