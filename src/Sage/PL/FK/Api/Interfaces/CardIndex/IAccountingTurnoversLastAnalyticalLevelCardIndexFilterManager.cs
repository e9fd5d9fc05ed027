using System;
using System.Collections.Generic;
using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer parametrów (XML) okien obrotów na ostatnim poziomie analityki
    /// </summary>
    public interface IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager
    {
        void CreateParametersFor(IUniqueElement uid);

        bool ContainsParametersFor(IUniqueElement uid);

        string GetParametersFor(IUniqueElement uid);

        void RemoveParametersFor(IUniqueElement uid);

        void SetParametersFor(IUniqueElement uid, string parameters);

        void AddExternalParameterTo(IUniqueElement uid, string key, string value);

        string CreateFilterStringFor(IUniqueElement uid);

        IUniqueElement Inject(string parameters);

        IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid);

        object[] GetSqlFunctionParameters(IUniqueElement uid);
    }
}
