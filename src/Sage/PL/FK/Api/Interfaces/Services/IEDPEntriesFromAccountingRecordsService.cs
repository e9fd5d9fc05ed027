using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Wpisy EDP z zapisów księgowych
    /// </summary>
    public interface IEDPEntriesFromAccountingRecordsService
    {
        /// <summary>
        /// Wpisy kategorii (i pola deklaracji) dla zapisów
        /// </summary>
        List<EDPEntryDTO> PrepareEDPEntriesBasedOnAccountingRecords(List<int> accountingRecordsId, int categoryId, int declarationField);

        /// <summary>
        /// Kontrola wpisów do pola deklaracji obowiązującej w ich okresach
        /// </summary>
        EDPDeclarationValidationResult ValidateEDPEntries(List<EDPEntryDTO> entries, int declarationField);

        void CreateEDPEntries(List<EDPEntryDTO> entries);
    }
}
