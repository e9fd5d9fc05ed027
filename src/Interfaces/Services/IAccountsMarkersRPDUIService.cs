using System.Collections.Generic;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okno rozliczenia podatku dochodowego (RPD) wg znaczników PD
    /// </summary>
    public interface IAccountsMarkersRPDUIService
    {
        /// <summary>
        /// Pozycje RPD bieżącego roku z zapisanymi kwotami
        /// </summary>
        IEnumerable<AccountsMarkersRPDRow> GetRPDWithAmountsRows();

        /// <summary>
        /// Okno parametrów wyliczenia kwot; zwraca, czy zatwierdzono, i wybór zapisów w buforze
        /// </summary>
        (bool success, bool includeBufferData) ShowRPDCalculationParameters(bool includeBufferData);

        /// <summary>
        /// Kwoty ostateczne: kwota wyliczona z korektą, a w wierszu nagłówkowym suma pozycji jego grupy
        /// </summary>
        void CalculateRPDAmounts(List<AccountsMarkersRPDRow> rows);

        void SaveRPDData(List<AccountsMarkersRPDRow> rows);

        /// <summary>
        /// Okno notatki pozycji RPD; zatwierdzona notatka jest zapisywana
        /// </summary>
        (bool result, string note, bool isImportant) ShowRPDNoteDialog(short yearId, string symbol, string title);
    }
}
