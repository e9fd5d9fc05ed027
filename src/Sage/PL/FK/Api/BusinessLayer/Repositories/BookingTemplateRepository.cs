/*
 * Lists one financial year's booking templates from the company data, filtered by their active and
 * deleted flags.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Wzorce księgowania z danych firmy
    /// </summary>
    public class BookingTemplateRepository : IBookingTemplateRepository
    {
        private readonly CompanyData companyData;

        public BookingTemplateRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<BookingTemplateShortDTO> ReadTemplatesShort(short yearId, bool onlyActive, bool withDeleted)
        {
            // With onlyActive false, inactive templates are kept too; with withDeleted false,
            // deleted ones are dropped, so both flags true returns active templates including
            // deleted ones.
            return this.companyData.BookingTemplates.Where(t => t.YearId == yearId && (t.Active || !onlyActive) && (!t.Deleted || withDeleted)).ToList();
        }
    }
}
