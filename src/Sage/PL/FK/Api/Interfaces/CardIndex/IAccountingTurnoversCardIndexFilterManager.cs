using System.Xml.Linq;
using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer parametrów (XML) okien obrotów kont, po jednym zestawie na okno
    /// </summary>
    public interface IAccountingTurnoversCardIndexFilterManager
    {
        void CreateParametersFor(IUniqueElement uid);

        bool ContainsParametersFor(IUniqueElement uid);

        XDocument CreateParametersFromRecordsFor(IUniqueElement uid, XDocument recordParams);

        string GetParametersFor(IUniqueElement uid);

        void RemoveParametersFor(IUniqueElement uid);

        void SetParametersFor(IUniqueElement uid, string parameters);

        void AddExternalParameterTo(IUniqueElement uid, string key, string value);

        string CreateFilterStringFor(IUniqueElement uid);

        IUniqueElement Inject(string parameters);

        object[] GetSqlFunctionParameters(IUniqueElement uid);
    }
}
