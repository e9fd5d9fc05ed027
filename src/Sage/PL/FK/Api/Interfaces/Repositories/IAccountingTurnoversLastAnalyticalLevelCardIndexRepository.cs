using System.Xml.Linq;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium kartoteki obrotów na ostatnim poziomie analityki
    /// </summary>
    public interface IAccountingTurnoversLastAnalyticalLevelCardIndexRepository
    {
        /// <summary>
        /// Zapis parametrów okna (wg Uid); <c>false</c> gdy nie zapisano
        /// </summary>
        bool UpdateAccountingTurnoversLastAnalyticalLevelParametersSettings(XDocument parameters);
    }
}
