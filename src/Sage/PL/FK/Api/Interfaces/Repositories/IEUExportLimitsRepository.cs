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
        /// Zapisane limity; zmiany w nich zostają w danych firmy
        /// </summary>
        IList<EUExportLimit> ReadEUExportLimits();
    }
}
