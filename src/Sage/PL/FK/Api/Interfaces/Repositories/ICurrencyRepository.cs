using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium walut
    /// </summary>
    public interface ICurrencyRepository
    {
        /// <summary>
        /// Waluty poprzedzone pozycjami "Wszystkie" (Id -2), "obce" (Id -1) i złotymi "zł" (Id 0)
        /// </summary>
        List<Currency> ReadAllWithAllAndPln();
    }
}
