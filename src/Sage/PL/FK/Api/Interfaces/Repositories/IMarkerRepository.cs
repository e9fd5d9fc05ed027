using System.Collections.Generic;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium znaczników
    /// </summary>
    public interface IMarkerRepository
    {
        /// <summary>
        /// Wszystkie znaczniki dokumentów
        /// </summary>
        List<Marker> ReadAllDocumentMarkers();
    }
}
