using DevExpress.XtraReports.UI;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Reports
{
    /// <summary>
    /// Wydruki i eksport kont niepodatkowych z modelu okna
    /// </summary>
    public interface INonTaxAccountsReport<T>
    {
        /// <summary>
        /// Salda kont
        /// </summary>
        XtraReport CreateReport(T viewModel);

        XtraReport CreateReportWithRecordsByAccounts(T viewModel);

        XtraReport CreateReportWithRecordsByPeriods(T viewModel);

        /// <summary>
        /// Eksport do pliku Excel: arkusz kont, a gdy <paramref name="detailedExport"/>, także arkusz zapisów
        /// </summary>
        void ExportToExcel(T viewModel, string fileName, bool detailedExport);
    }
}
