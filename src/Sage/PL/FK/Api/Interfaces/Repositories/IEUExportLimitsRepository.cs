using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Limity sprzedaży wysyłkowej do krajów UE
    /// </summary>
    public interface IEUExportLimitsRepository
    {
        /// <summary>
        /// Kopia zapisanych limitów; zmiany w niej trafiają do danych firmy dopiero przez SaveEUExportLimits
        /// </summary>
        IList<EUExportLimit> ReadEUExportLimits();

        /// <summary>
        /// Zapisuje limity w danych firmy
        /// </summary>
        void SaveEUExportLimits(IList<EUExportLimit> limits);
    }
}
