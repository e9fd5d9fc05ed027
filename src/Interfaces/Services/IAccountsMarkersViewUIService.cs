using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okna znaczników kont
    /// </summary>
    public interface IAccountsMarkersViewUIService
    {
        void HideAccountsMarkersParametersWindow();

        void RestoreAccountsMarkersParametersWindow();

        /// <summary>
        /// Okno parametrów znaczników kont z podanymi parametrami (domyślnymi, gdy ich brak)
        /// </summary>
        void ShowAccountsMarkersParameters(AccountsMarkersParameters parameters);

        /// <summary>
        /// Czy kontom można nadać znaczniki; gdy nie, pokazuje powód
        /// </summary>
        bool CheckCanAssignMarkersToAccountsAndShowMessages(List<AccountMarkersAvailabilityArgs> accounts, JpkMarkersType jpkMarkersType);

        /// <summary>
        /// Okno wyboru znaczników JPK: czy je zatwierdzono i wybrane znaczniki (null - bez zmian, pusty - usunięcie znacznika)
        /// </summary>
        (bool assignMarkers, string id1, string id2, string idPd) ShowAccountJpkMarkersDialog(bool isPD, AccountsArgs accountsArgs);

        /// <summary>
        /// Nadaje kontom wierszy znaczniki (null - bez zmian, pusty - usunięcie znacznika); zwraca nadane znaczniki
        /// </summary>
        /// <param name="withChildAccounts">Także kontom podrzędnym kont wierszy</param>
        (string jpkMarkerKR1, string jpkMarkerKR2, string jpkMarkerPD) AssignMarkersToAccounts(List<AccountsMarkersTreeRow> rows, int balanceArrangementId,
            int profitAndLossArrangementId, (string id1, string id2, string idPd) markers, bool withChildAccounts);

        /// <summary>
        /// Okno notatki konta; zatwierdzona notatka jest zapisywana
        /// </summary>
        (bool result, string note, bool important) ShowAccountMarkerNoteDialog(short yearId, string account, int accountId, string title);
    }
}
