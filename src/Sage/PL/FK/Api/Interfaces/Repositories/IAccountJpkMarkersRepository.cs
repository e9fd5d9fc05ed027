using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Katalog znaczników JPK_KR_PD
    /// </summary>
    public interface IAccountJpkMarkersRepository
    {
        /// <summary>
        /// Znaczniki typu jednostki: KR (Znacznik1, Znacznik2) albo podatkowe (PD); każde wywołanie zwraca nową listę
        /// </summary>
        List<AccountJpkMarkerDTO> ReadMarkersForUnit(JPK_KR_PD_UnitType unitType, bool isTaxMarkers = false);
    }
}
