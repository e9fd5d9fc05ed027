using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium wzorców księgowania
    /// </summary>
    public interface IBookingTemplateRepository
    {
        /// <summary>
        /// Wzorce roku obrachunkowego
        /// </summary>
        /// <param name="yearId">Identyfikator roku</param>
        /// <param name="onlyActive">Tylko aktywne</param>
        /// <param name="withDeleted">Także usunięte</param>
        List<BookingTemplateShortDTO> ReadTemplatesShort(short yearId, bool onlyActive, bool withDeleted);
    }
}
