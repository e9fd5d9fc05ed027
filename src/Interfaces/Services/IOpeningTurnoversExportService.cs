using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Eksport kartoteki obrotów rozpoczęcia do pliku
    /// </summary>
    public interface IOpeningTurnoversExportService
    {
        /// <summary>
        /// Eksport do PDF: strony po 40 wierszy z sumą strony, sumą z przeniesienia i sumą narastającą
        /// </summary>
        void ExportToPdf(IEnumerable<OpeningTurnoversCardIndexDTO> rows, string fileName);

        /// <summary>
        /// Eksport do arkusza Excel z tabelą sum
        /// </summary>
        void ExportToExcel(IEnumerable<OpeningTurnoversCardIndexDTO> rows, string fileName);
    }
}
