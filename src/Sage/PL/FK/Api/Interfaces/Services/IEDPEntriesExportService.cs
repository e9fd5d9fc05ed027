using System.IO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Eksport wpisów EDP
    /// </summary>
    public interface IEDPEntriesExportService
    {
        /// <summary>
        /// Zestawienie podatkowych różnic kursowych (do JPK_KR_PD) z okresu od - do (daty "yyyy-MM-dd") w PDF
        /// </summary>
        void ExportExchangeRateDifferencesToPdf(string periodFrom, string periodTo, bool includeBuffer, Stream stream);
    }
}
