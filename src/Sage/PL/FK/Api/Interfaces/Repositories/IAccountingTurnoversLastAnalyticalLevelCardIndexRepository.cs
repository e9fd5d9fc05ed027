using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;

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

        /// <summary>
        /// Obroty kont wskazanych podzapytaniem, wg parametrów okna zgłaszającego (RequestOwner jako IUniqueElement)
        /// </summary>
        List<AccountingTurnoversLastAnalyticalLevelCardIndexDTO> ReadTurnoversLastAnalyticalLevelSummaryFor(AccountingTurnoversLastAnalyticalLevelCardIndexRequest request);

        /// <summary>
        /// Wiersze okna (funkcja kartoteki) dla parametrów zapytania menadżera filtrów (GetQueryParametersFor)
        /// </summary>
        List<AccountingTurnoversLastAnalyticalLevelCardIndexDTO> ReadTurnoversLastAnalyticalLevelFor(IEnumerable<Tuple<string, object>> queryParameters);
    }
}
