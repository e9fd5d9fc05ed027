using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okna parametrów eksportu
    /// </summary>
    public interface IExportParamsDialogUIService
    {
        /// <summary>
        /// Okno parametrów eksportu danych okresu obrachunkowego
        /// </summary>
        ExportFinancialPeriodArgs ShowExportFinancialPeriodParamsDialog();
    }
}
