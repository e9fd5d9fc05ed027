/*
 * Checks the opening turnovers card index over DocumentsData. This covers the rows of synthetic
 * accounts with the sums of their analytic accounts, a summary that counts each amount once and
 * keeps off-balance accounts apart, and the Excel export to a temporary file. The class belongs to
 * the xUnit collection named after ExportDataHelper.SavePath, so it never runs in parallel with
 * other tests of that collection, which also set that static path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.Export;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Documents
{
    /// <summary>
    /// The opening turnovers card index, its totals and its export to Excel.
    /// </summary>
    [Collection("ExportDataHelper.SavePath")]
    public class OpeningTurnoversTests
    {
        private readonly IContainerProvider host = TestHost.Start(DocumentsData.Data());

        /// <summary>
        /// Each call resolves a card index, so every test reads freshly loaded rows.
        /// </summary>
        private List<OpeningTurnoversCardIndexDTO> Rows() => TestHost.Rows<OpeningTurnoversCardIndexDTO>(this.host.Resolve<OpeningTurnoversCardIndexViewModel>());

        [Fact]
        public void TheCardIndexShowsTheYearsOpeningBalancesAndTotalsEachAmountOnce()
        {
            var rows = this.Rows();

            // Row 201 is synthetic: its 10 and 4 are the sums of 201-1 (10 debit) and 201-2 (4
            // credit). The rows for 099 and 130 are synthetic too, with no analytic rows below
            // them.
            Assert.Equal(new[] { "201 Rozrachunki z odbiorcami 10 4 True", "201-1 Odbiorca A 10 0 False", "201-2  0 4 False", "099  5 0 True", "130  0 6 True" },
                rows.Select(r => $"{r.Account} {r.AccountName} {r.Debit:0} {r.Credit:0} {r.IsSyntheticAccount}"));
            var summary = OpeningTurnoversSummaryCalculator.Calculate(rows);
            // The analytic rows are not added again. Balance debit is 10 from 201 alone, and
            // balance credit is 4 from 201 plus 6 from 130. The 5 of 099 goes only to the
            // off-balance debit.
            Assert.Equal((10m, 10m, 5m, 0m), (summary.BalanceDebit, summary.BalanceCredit, summary.OffBalanceDebit, summary.OffBalanceCredit));
        }

        [Fact]
        public void TheExcelExportWritesTheRowsAndATotalsTable()
        {
            ((IContainerRegistry)this.host).RegisterInstance<IPrintContextDataSource>(new PrintContextDataSource());
            var export = this.host.Resolve<IOpeningTurnoversExportService>();
            var messages = (ShowMessage)this.host.Resolve<IShowMessage>();
            // Answering No to the open-file question keeps the export from opening the file.
            messages.Answer = MessageResult.No;
            string path = Path.GetTempFileName();
            ExportDataHelper.SavePath = path;

            export.ExportToExcel(this.Rows().Take(3), "Obroty");
            // An empty list only shows "Brak danych do eksportu." and leaves the file from the
            // first export as it is.
            export.ExportToExcel(new List<OpeningTurnoversCardIndexDTO>(), "Obroty");

            // The first three rows give totals of 10 and 4 from 201 alone, and 0 off-balance,
            // since 099 is not among them.
            Assert.Equal(new[]
            {
                "[Obroty rozpoczęcia]", "*Konto\tNazwa konta\tWn\tMa\t", "*201\tRozrachunki z odbiorcami\t10\t4\t", "201-1\tOdbiorca A\t10\t0\t", "201-2\t\t0\t4\t", "\t\t\t\t", "\t\t\t\t",
                "*\tBilansowe Wn\tBilansowe Ma\tPozabilansowe Wn\tPozabilansowe Ma", "*Razem\t10\t4\t0\t0"
            }, File.ReadAllLines(path));
            Assert.Equal(new[] { "Zakończono eksport danych do Excel.\nCzy chcesz otworzyć plik?", "Brak danych do eksportu." }, messages.Messages);
            File.Delete(path);
        }
    }
}
