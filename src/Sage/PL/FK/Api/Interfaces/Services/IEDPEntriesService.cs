using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Kontrola i zapis wpisów EDP
    /// </summary>
    public interface IEDPEntriesService
    {
        /// <summary>
        /// Czy kontrahenta wpisu nie można zmienić (pochodzi z dokumentu lub rozrachunku)
        /// </summary>
        bool IsContractorReadOnly(EDPEntryDTO entry);

        ValidationResult Validate(EDPEntryDTO entry);

        /// <summary>
        /// Zapis wpisu; wpis o identyfikatorze 0 jest dodawany
        /// </summary>
        void Update(EDPEntryDTO entry);

        void Delete(int id);
    }
}
