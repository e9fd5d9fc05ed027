/*
 * When a booking template is deleted, removes every contractor NIP assignment that points to it
 * from the company data map. The work runs on a thread-pool task under the same lock the
 * assignment service uses.
 */
using System.Linq;
using System.Threading.Tasks;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Wzorce księgowania faktur KSeF przypisane kontrahentom (w danych firmy)
    /// </summary>
    public class KSeFBookingTemplateService : IKSeFBookingTemplateService
    {
        private readonly CompanyData companyData;

        public KSeFBookingTemplateService(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public Task ProcessBookingTemplateDeletedAsync(int templateId)
        {
            // The removal happens inside Task.Run, so the map still holds the id until the
            // returned task completes.
            return Task.Run(() =>
            {
                lock (this.companyData.ContractorBookingTemplates)
                {
                    // Matching NIPs are copied with ToList before removal, so the dictionary is
                    // not changed while it is being enumerated.
                    foreach (string nip in this.companyData.ContractorBookingTemplates.Where(a => a.Value == templateId).Select(a => a.Key).ToList())
                    {
                        this.companyData.ContractorBookingTemplates.Remove(nip);
                    }
                }
            });
        }
    }
}
