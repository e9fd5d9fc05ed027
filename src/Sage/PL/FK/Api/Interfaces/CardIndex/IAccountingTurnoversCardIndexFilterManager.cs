using System.Xml.Linq;
using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer parametrów (XML) okien obrotów kont, po jednym zestawie na okno
    /// </summary>
    public interface IAccountingTurnoversCardIndexFilterManager : ICardIndexFilterManager
    {
        XDocument CreateParametersFromRecordsFor(IUniqueElement uid, XDocument recordParams);

        object[] GetSqlFunctionParameters(IUniqueElement uid);
    }
}
