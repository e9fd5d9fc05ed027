using System.Collections.Concurrent;
using System.Xml.Linq;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kartoteka zapisów na kontach: parametry okien i rodzaj przygotowanych zapisów BO trzymane w pamięci wg Uid okna
    /// </summary>
    public class AccountingRecordsCardIndexRepository : IAccountingRecordsCardIndexRepository
    {
        private readonly ConcurrentDictionary<string, XDocument> parameters = new ConcurrentDictionary<string, XDocument>();

        /// <summary>
        /// Czy dla okna przygotowano składniki BO (<c>true</c>) czy zapisy BO (<c>false</c>)
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> componentsBO = new ConcurrentDictionary<string, bool>();

        public bool UpdateAccountingRecordParametersSettings(XDocument parameters)
        {
            string uid = parameters.Root?.Element("Uid")?.Value;
            if (string.IsNullOrEmpty(uid))
                return false;

            this.parameters[uid] = new XDocument(parameters);
            return true;
        }

        public void FillAccountingRecordsBOORComponentsBO(XDocument parameters)
        {
            string uid = parameters.Root?.Element("Uid")?.Value;
            if (string.IsNullOrEmpty(uid))
                return;

            bool.TryParse(parameters.Root.Element("ShowComponentsBO")?.Value, out bool showComponentsBO);
            this.componentsBO[uid] = showComponentsBO;
        }
    }
}
