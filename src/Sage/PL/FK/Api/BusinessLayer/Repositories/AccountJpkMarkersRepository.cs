/*
 * Serves JPK_KR_PD markers by filtering the marker list held in the in-memory company data;
 * nothing is read from elsewhere and nothing is cached between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Katalog znaczników JPK_KR_PD z danych firmy
    /// </summary>
    public class AccountJpkMarkersRepository : IAccountJpkMarkersRepository
    {
        private readonly CompanyData companyData;

        public AccountJpkMarkersRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<AccountJpkMarkerDTO> ReadMarkersForUnit(JPK_KR_PD_UnitType unitType, bool isTaxMarkers = false)
        {
            // Keeps markers whose unit type matches and whose tax flag equals isTaxMarkers, in
            // source order, and copies only shortcut and description into new DTOs; no match gives
            // an empty list.
            return this.companyData.JpkMarkers
                .Where(m => m.UnitType == unitType && m.IsTaxMarker == isTaxMarkers)
                .Select(m => new AccountJpkMarkerDTO { Shortcut = m.Shortcut, Description = m.Description })
                .ToList();
        }
    }
}
