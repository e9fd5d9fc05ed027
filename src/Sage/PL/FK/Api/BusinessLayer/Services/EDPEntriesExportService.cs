/*
 * Selects the EDP entries in the tax exchange-rate-difference category whose PeriodDate lies
 * within the given range, inclusive of both ends. Unless buffered data is requested, it drops
 * entries tied to buffered accounting records. It writes them as a table with a closing total row
 * into an A4 PDF built with PdfPig, then copies the bytes into the caller's stream. Rows are paged
 * under a title and a header that repeat on each page. All text passes through Plain because only
 * the standard Helvetica font is used.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Eksport wpisów EDP z danych firmy: zestawienie podatkowych różnic kursowych w PDF
    /// </summary>
    public class EDPEntriesExportService : IEDPEntriesExportService
    {
        /// <summary>
        /// Counts data rows per page, including the total row; the header row is drawn on top of
        /// these.
        /// </summary>
        private const int RowsPerPage = 40;
        private static readonly CultureInfo Polish = CultureInfo.GetCultureInfo("pl-PL");
        private readonly CompanyData companyData;
        private readonly IEDPEntriesRepository edpEntriesRepository;

        public EDPEntriesExportService(CompanyData companyData, IEDPEntriesRepository edpEntriesRepository)
        {
            this.companyData = companyData;
            this.edpEntriesRepository = edpEntriesRepository;
        }

        /// <summary>
        /// Wpisy kategorii różnic kursowych z okresu od - do; wpisy z zapisów w buforze tylko z <paramref name="includeBuffer"/>
        /// </summary>
        public void ExportExchangeRateDifferencesToPdf(string periodFrom, string periodTo, bool includeBuffer, Stream stream)
        {
            // Unparsable text makes DateTime.Parse throw before anything is written to the stream.
            var from = DateTime.Parse(periodFrom, CultureInfo.InvariantCulture);
            var to = DateTime.Parse(periodTo, CultureInfo.InvariantCulture);
            // Ids of buffered accounting records. An entry with no IdForSettlement is checked as
            // id 0, so it is kept unless a buffered record has Id 0.
            var buffered = this.companyData.AccountingRecords.Where(r => r.Buffer).Select(r => r.Id).ToList();
            var entries = this.edpEntriesRepository.ReadEntries()
                .Where(e => e.CategoryId == (int)EDPCategory.TaxExchangeRateDifferences && e.PeriodDate >= from && e.PeriodDate <= to)
                .Where(e => includeBuffer || !buffered.Contains(e.IdForSettlement ?? 0))
                .OrderBy(e => e.PeriodDate).ThenBy(e => e.Id).ToList();

            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // A null PeriodDate gives a null cell, which is printed as empty text.
            var lines = entries.Select(e => new[] { e.PeriodDate?.ToString("yyyy-MM"), e.DocumentNumber, e.Account, e.Description, Amount(e.Amount) }).ToList();
            lines.Add(new[] { "Razem", null, null, null, Amount(entries.Sum(e => e.Amount)) });
            for (int page = 0; page * RowsPerPage < lines.Count; page++)
            {
                var pdfPage = builder.AddPage(PageSize.A4);
                pdfPage.AddText(Plain($"Podatkowe różnice kursowe do JPK_KR_PD, okres {periodFrom} - {periodTo}"), 12, new PdfPoint(40, 800), font);
                var header = new[] { "Okres", "Dokument", "Konto", "Opis", "Kwota" };
                // Row 0 is the header at y=770, and each later row sits 18 points lower. A full
                // page of 41 rows ends at y=50.
                foreach (var (line, row) in new[] { header }.Concat(lines.Skip(page * RowsPerPage).Take(RowsPerPage)).Select((line, row) => (line, row)))
                {
                    var x = new[] { 40, 100, 200, 280, 480 };
                    for (int column = 0; column < line.Length; column++)
                    {
                        pdfPage.AddText(Plain(line[column] ?? string.Empty), 9, new PdfPoint(x[column], 770 - row * 18), font);
                    }
                }
            }

            var bytes = builder.Build();
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Formats with two decimals in Polish culture and replaces the no-break group separator
        /// with a plain space, so 1234.5 becomes "1 234,50".
        /// </summary>
        private static string Amount(decimal amount) => amount.ToString("N2", Polish).Replace('\u00A0', ' ');

        /// <summary>
        /// Tekst bez polskich znaków: czcionki standardowe PDF ich nie mają
        /// </summary>
        private static string Plain(string text)
        {
            // ł and Ł do not decompose, so they are replaced first. Other accented letters split
            // under FormD, and their combining marks are dropped, e.g. "różnice" becomes
            // "roznice".
            var letters = text.Replace('ł', 'l').Replace('Ł', 'L').Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            return new string(letters.ToArray());
        }
    }
}
