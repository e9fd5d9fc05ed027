/*
 * Returns the document markers from the company data as a new list, so callers can add or remove
 * items without changing the shared collection.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Znaczniki z danych firmy
    /// </summary>
    public class MarkerRepository : IMarkerRepository
    {
        private readonly CompanyData companyData;

        public MarkerRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<Marker> ReadAllDocumentMarkers()
        {
            return this.companyData.DocumentMarkers.ToList();
        }
    }
}
