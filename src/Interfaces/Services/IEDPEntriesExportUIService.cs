namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Eksporty wpisów EDP
    /// </summary>
    public interface IEDPEntriesExportUIService
    {
        /// <summary>
        /// Eksport podatkowych różnic kursowych do JPK_KR_PD do pliku PDF
        /// </summary>
        void ExportExchangeRateDifferencesForJpkKrPdToPDF();
    }
}
