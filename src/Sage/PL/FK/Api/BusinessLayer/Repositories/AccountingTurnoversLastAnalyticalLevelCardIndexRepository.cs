using System.Collections.Concurrent;
using System.Xml.Linq;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kartoteka obrotów na ostatnim poziomie analityki: parametry okien trzymane w pamięci wg Uid okna
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelCardIndexRepository : IAccountingTurnoversLastAnalyticalLevelCardIndexRepository
    {
        private readonly ConcurrentDictionary<string, XDocument> parameters = new ConcurrentDictionary<string, XDocument>();

        public bool UpdateAccountingTurnoversLastAnalyticalLevelParametersSettings(XDocument parameters)
        {
            string uid = parameters.Root?.Element("Uid")?.Value;
            if (string.IsNullOrEmpty(uid))
                return false;

            this.parameters[uid] = new XDocument(parameters);
            return true;
        }
    }
}
