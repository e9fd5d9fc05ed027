using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Rozliczenie podatku dochodowego (RPD) wg znaczników PD kont
    /// </summary>
    public interface IAccountsMarkersRPDService
    {
        /// <summary>
        /// Pozycje RPD roku z zapisanymi kwotami i notatkami
        /// </summary>
        List<AccountMarkersRPDDTO> ReadRPDData(short yearId);

        /// <summary>
        /// Zapis kwot i notatek pozycji RPD bieżącego roku
        /// </summary>
        void SaveRPDData(List<AccountMarkersRPDDTO> rows);

        /// <summary>
        /// Zapis notatki pozycji RPD; pusta notatka jest usuwana
        /// </summary>
        void SaveRPDNote(short yearId, string symbol, string note, bool isImportant);

        /// <summary>
        /// Kwoty pozycji RPD: wartość salda obrotów roku (Wn - Ma) kont oznaczonych znacznikiem PD pozycji i ich kont podrzędnych
        /// </summary>
        /// <param name="includeBufferData">Z zapisami w buforze</param>
        IEnumerable<RPDCalculatedAmountDTO> GetRPDCalculatedAmounts(int yearId, bool includeBufferData);
    }
}
