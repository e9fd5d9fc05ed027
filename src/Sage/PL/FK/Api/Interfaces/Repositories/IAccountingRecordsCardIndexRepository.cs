using System.Xml.Linq;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium kartoteki zapisów na kontach
    /// </summary>
    public interface IAccountingRecordsCardIndexRepository
    {
        /// <summary>
        /// Zapis parametrów okna (wg Uid); <c>false</c> gdy nie zapisano
        /// </summary>
        bool UpdateAccountingRecordParametersSettings(XDocument parameters);

        /// <summary>
        /// Przygotowanie dla okna (wg Uid) zapisów BO albo składników BO, zależnie od parametru ShowComponentsBO
        /// </summary>
        void FillAccountingRecordsBOORComponentsBO(XDocument parameters);
    }
}
