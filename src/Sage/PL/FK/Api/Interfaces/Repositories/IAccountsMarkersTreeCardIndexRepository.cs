using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Drzewo znaczników JPK_KR_PD kont bieżącego roku obrachunkowego
    /// </summary>
    public interface IAccountsMarkersTreeCardIndexRepository
    {
        /// <summary>
        /// Konta maski parametrów (konta rozdzielone ';', wzorce z '*' i '?'), bez kont podrzędnych innych kont maski
        /// </summary>
        IEnumerable<AccountsMarkersCardIndexDTO> ReadMainRows(AccountsMarkersParameters parameters);

        /// <summary>
        /// Konta podrzędne pierwszego poziomu konta wiersza
        /// </summary>
        IEnumerable<AccountsMarkersCardIndexDTO> ReadChildRows(AccountsMarkersParameters parameters, AccountsMarkersCardIndexDTO parentRow, bool isOverrideKRMarkersEnabled);

        /// <summary>
        /// Konta maski i ich konta podrzędne, które mają znacznik, z kontami nadrzędnymi (ParentId wskazuje Id wiersza konta nadrzędnego)
        /// </summary>
        List<AccountsMarkersCardIndexDTO> ReadMainAndChildRowsWithAssignedPositionAsList(AccountsMarkersParameters parameters, bool isOverrideKRMarkersEnabled);

        /// <summary>
        /// Nadaje kontom znaczniki; null pozostawia znacznik bez zmian, pusty tekst go usuwa
        /// </summary>
        /// <param name="withChildAccounts">Także kontom podrzędnym kont</param>
        void AssignMarkers(IEnumerable<AccountWithArrangementsDTO> accounts, string jpkMarkerKR1, string jpkMarkerKR2, string jpkMarkerPD, bool withChildAccounts);

        /// <summary>
        /// Notatka konta; pusta, gdy jej nie ma
        /// </summary>
        (string note, bool isImportant) ReadNote(short yearId, int accountId);

        /// <summary>
        /// Zapis notatki konta; pusta notatka jest usuwana
        /// </summary>
        void SaveNote(short yearId, int accountId, string note, bool isImportant);
    }
}
