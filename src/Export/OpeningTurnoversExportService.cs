/*
 * Exports opening-turnover rows to a PDF or an Excel file. Each export asks for a save path, shows
 * a wait cursor while it works, reports errors through the message service and offers to open the
 * finished file. The PDF path cuts the rows into chunks of 40 and builds one grid print link per
 * chunk inside a composite link, with page breaks between chunks. For each chunk it also computes
 * the chunk's own sums, the sums carried in from earlier chunks and the running total. After the
 * pages are built, those three rows are drawn as a table near the bottom of the page whose index
 * matches the chunk, and a separate handler makes the report header skip the first page. The Excel
 * path writes a header, the data rows and one grand-total table to a single worksheet.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Reports;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Binding = System.Windows.Data.Binding;
using Page = DevExpress.XtraPrinting.Page;
using PrintingSystemBase = DevExpress.XtraPrinting.PrintingSystemBase;
using TextBrick = DevExpress.XtraPrinting.TextBrick;

namespace Sage.PL.FK.Api.ViewLayer.Export
{
    public class OpeningTurnoversExportService : IOpeningTurnoversExportService
    {
        /// <summary>
        /// Number of empty rows left between the last Excel data row and the summary table header.
        /// </summary>
        private const int ExcelSummaryRowsGap = 2;
        /// <summary>
        /// Chunk size for the PDF: each chunk gets its own grid link, its own page break and its
        /// own summary table.
        /// </summary>
        private const int PdfRowsPerPage = 40;
        /// <summary>
        /// Font size for grid cells and column headers in the printed grid.
        /// </summary>
        private const double PdfGridFontSize = 8d;
        /// <summary>
        /// Font size of the text bricks in the summary table drawn on each PDF page.
        /// </summary>
        private const float PdfSummaryFontSize = 6.5f;

        /// <summary>
        /// Header templates come from shared report templates; the footer template is inline below.
        /// All three are parsed by CreateTemplate, which maps the dxe, dxp and x prefixes the XAML
        /// uses.
        /// </summary>
        private static readonly string pageHeaderXaml = ReportTemplates.PageHeaderXaml;
        private static readonly string reportHeaderXaml = ReportTemplates.ReportHeaderXaml;
        /// <summary>
        /// The footer binds its text to the link's PageFooterData through {Binding Content}. Its
        /// last cell is exported as a page number in "current of total" form.
        /// </summary>
        private static readonly string pageFooterXaml = @"<DataTemplate x:Key=""PageFooter""><Grid Width=""{Binding UsablePageWidth}""><Grid.ColumnDefinitions><ColumnDefinition Width=""150""/><ColumnDefinition Width=""*""/><ColumnDefinition Width=""100""/></Grid.ColumnDefinitions><dxe:TextEdit Grid.ColumnSpan=""3"" BorderThickness=""0,0.5,0,0"" BorderBrush=""Black"" VerticalAlignment=""Top"" HorizontalAlignment=""Stretch"" SnapsToDevicePixels=""True"" IsPrintingMode=""True"" Height=""14"" Text=""""/><Grid Grid.Column=""0"" Height=""14"" VerticalAlignment=""Top""><dxe:ImageEdit BorderThickness=""0"" BorderBrush=""Black"" Margin=""0,1,0,0"" VerticalAlignment=""Top"" HorizontalAlignment=""Left"" SnapsToDevicePixels=""True"" IsPrintingMode=""True"" Height=""13"" Width=""150"" Source=""/Sage.PL.Common.Controls;component/Resources/Logo_full_kolor_RGB.png""/></Grid><dxe:TextEdit Grid.Column=""1"" BorderThickness=""0"" BorderBrush=""Black"" VerticalAlignment=""Top"" HorizontalAlignment=""Stretch"" SnapsToDevicePixels=""True"" IsPrintingMode=""True"" Height=""14"" HorizontalContentAlignment=""Left"" Name=""PageFooter_Text"" Text=""{Binding Content}"" FontSize=""10""/><dxe:TextEdit Grid.Column=""2"" BorderThickness=""0"" BorderBrush=""Black"" VerticalAlignment=""Top"" HorizontalAlignment=""Right"" SnapsToDevicePixels=""True"" IsPrintingMode=""True"" Height=""14"" Width=""100"" HorizontalContentAlignment=""Right"" FontSize=""10"" dxp:ExportSettings.TargetType=""PageNumber"" dxp:PageNumberExportSettings.Format=""Strona {0} z {1}"" dxp:PageNumberExportSettings.Kind=""NumberOfTotal"" /></Grid></DataTemplate>";
        private readonly IShowMessage _showMessage;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IPrintContextDataSource _printContextDataSource;
        private readonly IDateProvider _dateProvider;

        /// <summary>
        /// Stores the services used for messages, product name and version, company data and the
        /// current year. None of them is checked for null.
        /// </summary>
        public OpeningTurnoversExportService(
            IShowMessage showMessage,
            IApplicationInfo applicationInfo,
            IPrintContextDataSource printContextDataSource,
            IDateProvider dateProvider)
        {
            _showMessage = showMessage;
            _applicationInfo = applicationInfo;
            _printContextDataSource = printContextDataSource;
            _dateProvider = dateProvider;
        }

        /// <summary>
        /// Builds the whole document in memory, exports it and then releases it. A null row set
        /// throws; a cancelled save dialog or an empty row set ends the method with no file
        /// written.
        /// </summary>
        public void ExportToPdf(IEnumerable<OpeningTurnoversCardIndexDTO> rows, string fileName)
        {
            if (rows == null)
            {
                throw new ArgumentNullException(nameof(rows));
            }

            // An empty or whitespace path is treated as "nothing chosen", so the method returns
            // without a message.
            var filePath = ExportDataHelper.GetSavePathPdf(_showMessage, fileName, "");

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            // The rows are materialized once, so the count check and the chunking below work on
            // the same list and do not enumerate the source again.
            var rowsList = rows.ToList();

            if (rowsList.Count == 0)
            {
                _showMessage.ShowWarning("Brak danych do eksportu.");
                return;
            }

            // Set only after ExportToPdf returns, so the open-file question is skipped when any
            // step throws.
            var exportCompleted = false;

            using (new WaitCursor())
            {
                // Declared outside the try block so the finally block can detach and dispose them
                // even when an exception occurs halfway.
                List<PrintableControlLink> temporaryPrintLinks = null;
                CompositeLink link = null;
                EventHandler buildPagesHandler = null;

                try
                {
                    // The out lists are filled in chunk order. pageSummaries[i] belongs to the
                    // i-th chunk, which the after-build handler relies on when it matches
                    // summaries to page indexes.
                    temporaryPrintLinks = CreatePdfPrintableLinks(rowsList, out var pageBreakAfterLinks, out var pageSummaries);
                    link = new CompositeLink(temporaryPrintLinks.Cast<TemplatedLink>().ToList());
                    // Every chunk except the last forces a page break after its grid, so each
                    // chunk of up to 40 rows starts on a new page.
                    foreach (var pageBreakAfterLink in pageBreakAfterLinks)
                    {
                        link.PageBreaks.Add(new PageBreakInfo(pageBreakAfterLink)
                        {
                            PageBreakAfter = true
                        });
                    }

                    // The lambda captures pageSummaries and runs after pages exist, because bricks
                    // can only be added to built pages. It is kept in a variable so the finally
                    // block can remove the same delegate.
                    buildPagesHandler = (sender, args) => DrawPageSummaryTables(sender as PrintingSystemBase, pageSummaries);
                    link.PrintingSystem.AfterBuildPages += buildPagesHandler;
                    // Sets the headers, footer, margins and BeforeBuildPages handler. This must
                    // happen before ExportToPdf, which triggers the page build.
                    ConfigureDocument(link);
                    link.ExportToPdf(filePath);
                    exportCompleted = true;
                }
                catch (Exception ex)
                {
                    _showMessage.ShowError($"Błąd eksportu danych do pliku PDF:\r\n{ex.GetMessage(500)}");
                }
                finally
                {
                    // Both handlers are removed before disposal. Because OnBeforeBuildPages is
                    // static, the matching -= inside DetachDocumentEvents removes it with a new
                    // delegate instance.
                    if (link?.PrintingSystem != null && buildPagesHandler != null)
                    {
                        link.PrintingSystem.AfterBuildPages -= buildPagesHandler;
                    }

                    // The composite link is disposed first, then each per-chunk link it was built
                    // from.
                    DetachDocumentEvents(link);
                    DisposeIfDisposable(link);

                    if (temporaryPrintLinks != null)
                    {
                        foreach (var temporaryPrintLink in temporaryPrintLinks)
                        {
                            DisposeIfDisposable(temporaryPrintLink);
                        }
                    }

                    // Runs on both success and failure, after all print objects have been
                    // released.
                    MemoryCleanupHelper.Collect();
                }
            }

            // Process.Start with a file path hands the file to the shell, which opens it in
            // whatever program is associated with its type.
            if (exportCompleted && _showMessage.ShowQuestion("Zakończono eksport danych do PDF.\nCzy chcesz otworzyć plik?") == MessageResult.Yes)
            {
                Process.Start(filePath);
            }
        }

        /// <summary>
        /// Writes one sheet: header row 0, data from row 1, then a summary block below. Errors show
        /// a message and return before the open-file question.
        /// </summary>
        public void ExportToExcel(IEnumerable<OpeningTurnoversCardIndexDTO> rows, string fileName)
        {
            if (rows == null)
            {
                throw new ArgumentNullException(nameof(rows));
            }

            var filePath = ExportDataHelper.GetSavePath(_showMessage, fileName);

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            var rowsList = rows.ToList();

            if (rowsList.Count == 0)
            {
                _showMessage.ShowWarning("Brak danych do eksportu.");
                return;
            }

            using (new WaitCursor())
            {
                try
                {
                    // The workbook exists only in memory until SaveDocument writes it to filePath
                    // as xlsx.
                    var workbook = new DevExpress.Spreadsheet.Workbook();
                    var worksheet = workbook.Worksheets[0];
                    worksheet.Name = "Obroty rozpoczęcia";

                    worksheet.Cells[0, 0].Value = "Konto";
                    worksheet.Cells[0, 1].Value = "Nazwa konta";
                    worksheet.Cells[0, 2].Value = "Wn";
                    worksheet.Cells[0, 3].Value = "Ma";

                    // Data row i goes to sheet row i + 1 because row 0 holds the column headers.
                    for (var i = 0; i < rowsList.Count; i++)
                    {
                        var row = rowsList[i];
                        var excelRowIndex = i + 1;

                        worksheet.Cells[excelRowIndex, 0].Value = row.Account ?? string.Empty;
                        worksheet.Cells[excelRowIndex, 1].Value = row.AccountName ?? string.Empty;
                        worksheet.Cells[excelRowIndex, 2].Value = row.Debit;
                        worksheet.Cells[excelRowIndex, 3].Value = row.Credit;

                        // Synthetic account rows are bolded across the whole row, matching the
                        // bold triggers used in the PDF grid.
                        if (row.IsSyntheticAccount)
                        {
                            worksheet.Rows[excelRowIndex].Font.Bold = true;
                        }
                    }

                    // The text format "@" keeps account numbers as text, so values with leading
                    // zeros or separators are not turned into numbers.
                    worksheet.Columns[0].NumberFormat = "@";
                    worksheet.Columns[2].NumberFormat = "#,##0.00";
                    worksheet.Columns[3].NumberFormat = "#,##0.00";
                    worksheet.Rows[0].Font.Bold = true;

                    // With 10 data rows, the last data row is at index 10, so the summary header
                    // lands at 10 + 2 + 1 = 13, leaving rows 11 and 12 empty.
                    var summaryStartRowIndex = rowsList.Count + ExcelSummaryRowsGap + 1;
                    // The Excel summary is one grand total over all rows; there is no per-page
                    // breakdown here.
                    WriteSummaryTable(worksheet, summaryStartRowIndex, OpeningTurnoversSummaryCalculator.Calculate(rowsList));
                    // Fits columns 0 to 4. Column 4 is used only by the summary table.
                    worksheet.Columns.AutoFit(0, 4);

                    workbook.SaveDocument(filePath, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                }
                catch (Exception ex)
                {
                    _showMessage.ShowError($"Błąd eksportu danych do pliku Excel:\r\n{ex.GetMessage(500)}");
                    return;
                }
            }

            if (_showMessage.ShowQuestion("Zakończono eksport danych do Excel.\nCzy chcesz otworzyć plik?") == MessageResult.Yes)
            {
                Process.Start(filePath);
            }
        }

        /// <summary>
        /// Builds an unattached grid over one chunk of rows and returns its view for a
        /// PrintableControlLink. The columns are given fixed widths, but AutoWidth and
        /// PrintAutoWidth stretch them to the available width.
        /// </summary>
        private static TableView CreatePrintableView(IReadOnlyCollection<OpeningTurnoversCardIndexDTO> rows)
        {
            var gridControl = new GridControl
            {
                AutoGenerateColumns = AutoGenerateColumnsMode.None,
                ItemsSource = rows,
            };

            // Only the first column draws a left border. The cell style otherwise draws just right
            // and bottom borders, so this border closes the grid's left edge.
            gridControl.Columns.Add(CreateTextColumn(nameof(OpeningTurnoversCardIndexDTO.Account), "Konto", 130, addLeftBorder: true));
            gridControl.Columns.Add(CreateTextColumn(nameof(OpeningTurnoversCardIndexDTO.AccountName), "Nazwa konta", 260));
            gridControl.Columns.Add(CreateNumericColumn(nameof(OpeningTurnoversCardIndexDTO.Debit), "Wn", 130));
            gridControl.Columns.Add(CreateNumericColumn(nameof(OpeningTurnoversCardIndexDTO.Credit), "Ma", 130));

            var view = new TableView
            {
                AllowPerPixelScrolling = false,
                AutoWidth = true,
                ShowGroupPanel = false,
                ShowIndicator = false,
                ShowHorizontalLines = true,
                ShowVerticalLines = true,
                ShowSearchPanelMode = DevExpress.Xpf.Grid.ShowSearchPanelMode.Never,
                PrintAutoWidth = true,
            };

            // One style instance is shared by the view and by every column that has no style of
            // its own.
            var printCellStyle = CreatePrintCellStyle();
            view.PrintCellStyle = printCellStyle;
            view.PrintColumnHeaderStyle = CreatePrintColumnHeaderStyle();

            gridControl.View = view;

            // The Account column already has its left-border style and keeps it; all other columns
            // receive the shared style.
            foreach (GridColumn column in gridControl.Columns)
            {
                if (column.PrintCellStyle == null)
                {
                    column.PrintCellStyle = printCellStyle;
                }
            }

            return view;
        }

        /// <summary>
        /// Splits rows into chunks of PdfRowsPerPage and returns one print link per chunk. The out
        /// lists hold the links that need a page break after them and, in the same order, three
        /// summary rows per chunk.
        /// </summary>
        private static List<PrintableControlLink> CreatePdfPrintableLinks(
            IReadOnlyList<OpeningTurnoversCardIndexDTO> rows,
            out List<PrintableControlLink> pageBreakAfterLinks,
            out List<OpeningTurnoversSummaryPrintRow[]> pageSummaries)
        {
            var temporaryPrintLinks = new List<PrintableControlLink>();
            pageBreakAfterLinks = new List<PrintableControlLink>();
            pageSummaries = new List<OpeningTurnoversSummaryPrintRow[]>();
            var accumulatedSummary = new OpeningTurnoversSummaryDTO();

            // With 95 rows, skip takes the values 0, 40 and 80, giving chunks of 40, 40 and 15
            // rows.
            for (var skip = 0; skip < rows.Count; skip += PdfRowsPerPage)
            {
                var pageRows = rows.Skip(skip).Take(PdfRowsPerPage).ToList();
                var pageSummary = OpeningTurnoversSummaryCalculator.Calculate(pageRows);
                // accumulatedSummary still holds the sums of all earlier chunks. Adding this
                // chunk's sums gives the running total through this chunk.
                var transferredSummary = AddSummaries(accumulatedSummary, pageSummary);
                var temporaryPrintLink = new PrintableControlLink(CreatePrintableView(pageRows));
                temporaryPrintLinks.Add(temporaryPrintLink);
                // The argument order gives the rows chunk sums, then sums carried from earlier
                // chunks, then the running total. For chunk 2, the "Z przeniesienia" row holds
                // chunk 1's sums and the "Razem" row holds chunks 1 and 2 combined.
                pageSummaries.Add(CreateSummaryPrintRows(pageSummary, accumulatedSummary, transferredSummary).ToArray());
                // The running total becomes the carried-in amount for the next chunk.
                accumulatedSummary = transferredSummary;

                // For 95 rows, 0 + 40 < 95 and 40 + 40 < 95 add breaks after the first two chunks,
                // while 80 + 40 < 95 fails, so the last chunk gets no trailing break.
                if (skip + PdfRowsPerPage < rows.Count)
                {
                    pageBreakAfterLinks.Add(temporaryPrintLink);
                }
            }

            return temporaryPrintLinks;
        }

        /// <summary>
        /// Builds a grid over summary print rows with the same view and style setup as the data
        /// grid, but with a label column and four amount columns.
        /// </summary>
        private static TableView CreateSummaryPrintableView(IEnumerable<OpeningTurnoversSummaryPrintRow> summaryRows)
        {
            var gridControl = new GridControl
            {
                AutoGenerateColumns = AutoGenerateColumnsMode.None,
                ItemsSource = summaryRows,
            };

            gridControl.Columns.Add(CreateTextColumn(nameof(OpeningTurnoversSummaryPrintRow.Label), string.Empty, 100, addLeftBorder: true));
            gridControl.Columns.Add(CreateNumericColumn(nameof(OpeningTurnoversSummaryPrintRow.BalanceDebit), "Bilansowe Wn", 130));
            gridControl.Columns.Add(CreateNumericColumn(nameof(OpeningTurnoversSummaryPrintRow.BalanceCredit), "Bilansowe Ma", 130));
            gridControl.Columns.Add(CreateNumericColumn(nameof(OpeningTurnoversSummaryPrintRow.OffBalanceDebit), "Pozabilansowe Wn", 150));
            gridControl.Columns.Add(CreateNumericColumn(nameof(OpeningTurnoversSummaryPrintRow.OffBalanceCredit), "Pozabilansowe Ma", 150));

            var view = new TableView
            {
                AllowPerPixelScrolling = false,
                AutoWidth = true,
                ShowGroupPanel = false,
                ShowIndicator = false,
                ShowHorizontalLines = true,
                ShowVerticalLines = true,
                ShowSearchPanelMode = DevExpress.Xpf.Grid.ShowSearchPanelMode.Never,
                PrintAutoWidth = true,
            };

            var printCellStyle = CreatePrintCellStyle();
            view.PrintCellStyle = printCellStyle;
            view.PrintColumnHeaderStyle = CreatePrintColumnHeaderStyle();

            gridControl.View = view;

            foreach (GridColumn column in gridControl.Columns)
            {
                if (column.PrintCellStyle == null)
                {
                    column.PrintCellStyle = printCellStyle;
                }
            }

            return view;
        }

        /// <summary>
        /// Returns the three labelled rows in a fixed order. DrawPageSummaryTable bolds the row
        /// labelled "Razem", so that label string links the two methods.
        /// </summary>
        private static IEnumerable<OpeningTurnoversSummaryPrintRow> CreateSummaryPrintRows(
            OpeningTurnoversSummaryDTO pageSummary,
            OpeningTurnoversSummaryDTO transferredSummary,
            OpeningTurnoversSummaryDTO totalSummary)
        {
            return new[]
            {
                CreateSummaryPrintRow("Suma strony", pageSummary),
                CreateSummaryPrintRow("Z przeniesienia", transferredSummary),
                CreateSummaryPrintRow("Razem", totalSummary),
            };
        }

        /// <summary>
        /// Copies the four sums of a summary into a print row under the given label. A null summary
        /// throws.
        /// </summary>
        private static OpeningTurnoversSummaryPrintRow CreateSummaryPrintRow(string label, OpeningTurnoversSummaryDTO summary)
        {
            return new OpeningTurnoversSummaryPrintRow
            {
                Label = label,
                BalanceDebit = summary.BalanceDebit,
                BalanceCredit = summary.BalanceCredit,
                OffBalanceDebit = summary.OffBalanceDebit,
                OffBalanceCredit = summary.OffBalanceCredit,
            };
        }

        /// <summary>
        /// Adds the two summaries field by field into a new object, so neither input is changed.
        /// </summary>
        private static OpeningTurnoversSummaryDTO AddSummaries(OpeningTurnoversSummaryDTO left, OpeningTurnoversSummaryDTO right)
        {
            return new OpeningTurnoversSummaryDTO
            {
                BalanceDebit = left.BalanceDebit + right.BalanceDebit,
                BalanceCredit = left.BalanceCredit + right.BalanceCredit,
                OffBalanceDebit = left.OffBalanceDebit + right.OffBalanceDebit,
                OffBalanceCredit = left.OffBalanceCredit + right.OffBalanceCredit,
            };
        }

        /// <summary>
        /// "N2" uses the current culture's group and decimal separators with two decimals; for
        /// example, 1234.5 becomes "1,234.50" under an English culture.
        /// </summary>
        private static string FormatPdfAmount(decimal amount)
        {
            return amount.ToString("N2");
        }

        /// <summary>
        /// Row shape shared by the summary grid and the drawn summary tables.
        /// </summary>
        private sealed class OpeningTurnoversSummaryPrintRow
        {
            public string Label { get; set; }

            public decimal BalanceDebit { get; set; }

            public decimal BalanceCredit { get; set; }

            public decimal OffBalanceDebit { get; set; }

            public decimal OffBalanceCredit { get; set; }

            /// <summary>
            /// Always true, so the IsSyntheticAccount trigger in the print cell style renders every
            /// summary row in bold.
            /// </summary>
            public bool IsSyntheticAccount { get; } = true;
        }

        /// <summary>
        /// Pairs built pages with chunk summaries by index. A null printing system or a null list
        /// leaves the pages untouched.
        /// </summary>
        private static void DrawPageSummaryTables(PrintingSystemBase printingSystem, IReadOnlyList<OpeningTurnoversSummaryPrintRow[]> pageSummaries)
        {
            if (printingSystem == null || pageSummaries == null)
            {
                return;
            }

            // If the page count and the summary count differ, only the first min(pages, summaries)
            // pages get a table; extra pages get none.
            var pageCount = Math.Min(printingSystem.PageCount, pageSummaries.Count);
            for (var pageIndex = 0; pageIndex < pageCount; pageIndex++)
            {
                DrawPageSummaryTable(printingSystem.Pages[pageIndex], pageSummaries[pageIndex]);
            }
        }

        /// <summary>
        /// Draws a header row plus one row per summary row as text bricks, stacked upward from the
        /// bottom margin. An empty or null row list draws nothing.
        /// </summary>
        private static void DrawPageSummaryTable(Page page, IReadOnlyList<OpeningTurnoversSummaryPrintRow> rows)
        {
            if (page == null || rows == null || rows.Count == 0)
            {
                return;
            }

            // The label column has a fixed width; the four amount columns split what is left of
            // the printable width.
            const float accountWidth = 360f;
            // This is the height of the whole table, header included: with 3 summary rows it is 45
            // × 4 = 180.
            var rowHeight = 45f * (rows.Count + 1);
            // Example: a page width of 850 with left and right margins of 20 gives (850 − 40 −
            // 360) / 4 = 112.5 per amount column.
            var amountWidth = (page.PageSize.Width - page.MarginsF.Left - page.MarginsF.Right - accountWidth) / 4f;
            var x = page.MarginsF.Left;
            // Places the table's top edge so that the table ends above the bottom margin plus two
            // fixed offsets. With height 1100, bottom margin 35 and 3 rows: 1100 − 35 − 42 − 22 −
            // 180 = 821.
            var y = page.PageSize.Height - page.MarginsF.Bottom - 42f - 22f - rowHeight;
            var widths = new[] { accountWidth, amountWidth, amountWidth, amountWidth, amountWidth };

            var header = new[]
            {
                string.Empty,
                "Bilansowe Wn",
                "Bilansowe Ma",
                "Pozabilansowe Wn",
                "Pozabilansowe Ma",
            };
            // The header row is always drawn bold and therefore on the grey background.
            DrawSummaryTableRow(page, header, x, y, widths, 45f, isBold: true);

            for (var rowIndex = 0; rowIndex < rows.Count; rowIndex++)
            {
                var summaryRow = rows[rowIndex];
                var values = new[]
                {
                    summaryRow.Label,
                    FormatPdfAmount(summaryRow.BalanceDebit),
                    FormatPdfAmount(summaryRow.BalanceCredit),
                    FormatPdfAmount(summaryRow.OffBalanceDebit),
                    FormatPdfAmount(summaryRow.OffBalanceCredit),
                };

                // Row k sits 45 × (k + 1) below the header's top. Only the row labelled "Razem" is
                // bold and grey.
                DrawSummaryTableRow(page, values, x, y + 45f * (rowIndex + 1), widths, 45f, isBold: summaryRow.Label == "Razem");
            }
        }

        /// <summary>
        /// Lays one row of cells left to right, starting at x. widths must have at least as many
        /// entries as values, or indexing throws.
        /// </summary>
        private static void DrawSummaryTableRow(
            Page page,
            IReadOnlyList<string> values,
            float x,
            float y,
            IReadOnlyList<float> widths,
            float height,
            bool isBold)
        {
            var currentX = x;

            // Each cell is a separate bordered brick, so adjacent cells draw their shared edges
            // twice at the same position.
            for (var columnIndex = 0; columnIndex < values.Count; columnIndex++)
            {
                var isAccountColumn = columnIndex == 0;
                // Column 0 is left-aligned and the amount columns are right-aligned. Null text
                // becomes empty so the brick always has a string.
                var brick = new TextBrick
                {
                    Text = values[columnIndex] ?? string.Empty,
                    Rect = new RectangleF(currentX, y, widths[columnIndex], height),
                    Sides = DevExpress.XtraPrinting.BorderSide.All,
                    BorderColor = Color.Black,
                    BorderWidth = 1f,
                    BackColor = isBold ? Color.FromArgb(230, 230, 230) : Color.White,
                    ForeColor = Color.Black,
                    Padding = new DevExpress.XtraPrinting.PaddingInfo(7, 7, 3, 3),
                    Font = new DevExpress.Drawing.DXFont("Tahoma", PdfSummaryFontSize, isBold ? DevExpress.Drawing.DXFontStyle.Bold : DevExpress.Drawing.DXFontStyle.Regular),
                    HorzAlignment = isAccountColumn ? DevExpress.Utils.HorzAlignment.Near : DevExpress.Utils.HorzAlignment.Far,
                    VertAlignment = DevExpress.Utils.VertAlignment.Center,
                };

                page.AddBrick(brick);
                currentX += widths[columnIndex];
            }
        }

        /// <summary>
        /// Writes a two-row block at startRowIndex: header labels, then a "Razem" row with the four
        /// totals.
        /// </summary>
        private static void WriteSummaryTable(
            DevExpress.Spreadsheet.Worksheet worksheet,
            int startRowIndex,
            OpeningTurnoversSummaryDTO summary)
        {
            // Column 0 of the header stays empty because it sits above the "Razem" label.
            worksheet.Cells[startRowIndex, 0].Value = string.Empty;
            worksheet.Cells[startRowIndex, 1].Value = "Bilansowe Wn";
            worksheet.Cells[startRowIndex, 2].Value = "Bilansowe Ma";
            worksheet.Cells[startRowIndex, 3].Value = "Pozabilansowe Wn";
            worksheet.Cells[startRowIndex, 4].Value = "Pozabilansowe Ma";

            // The totals row directly follows the header row.
            var totalRowIndex = startRowIndex + 1;
            worksheet.Cells[totalRowIndex, 0].Value = "Razem";
            worksheet.Cells[totalRowIndex, 1].Value = summary.BalanceDebit;
            worksheet.Cells[totalRowIndex, 2].Value = summary.BalanceCredit;
            worksheet.Cells[totalRowIndex, 3].Value = summary.OffBalanceDebit;
            worksheet.Cells[totalRowIndex, 4].Value = summary.OffBalanceCredit;

            worksheet.Rows[startRowIndex].Font.Bold = true;
            worksheet.Rows[totalRowIndex].Font.Bold = true;
            // These formats cover whole columns, including the data area above the summary; column
            // 1 holds the text account names there.
            worksheet.Columns[1].NumberFormat = "#,##0.00";
            worksheet.Columns[2].NumberFormat = "#,##0.00";
            worksheet.Columns[3].NumberFormat = "#,##0.00";
            worksheet.Columns[4].NumberFormat = "#,##0.00";
        }

        /// <summary>
        /// Fills the page and report headers from company data and the current year, sets the
        /// footer text, sets portrait mode with fixed margins, and hooks the handler that hides the
        /// report header on page one.
        /// </summary>
        private void ConfigureDocument(CompositeLink link)
        {
            // Company data is read by position: 0 and 1 are copied as they are, and 2 is shown
            // with an "NIP: " prefix when it is not blank.
            var companyData = _printContextDataSource.GetCompanyData(DateTime.Now);
            var pageHeader = new string[4];
            var reportHeader = new string[6];
            var currentYear = _dateProvider.GetCurrentYear();
            var yearText = string.IsNullOrWhiteSpace(currentYear) ? string.Empty : $"Rok: {currentYear}";
            // The page header and the report header get the same first three entries through
            // chained assignment.
            pageHeader[0] = reportHeader[0] = companyData.ElementAtOrDefault(0) ?? string.Empty;
            pageHeader[1] = reportHeader[1] = companyData.ElementAtOrDefault(1) ?? string.Empty;
            // ElementAtOrDefault guards the blank check, but when the value is not blank it is
            // read again through the indexer.
            pageHeader[2] = reportHeader[2] = string.IsNullOrWhiteSpace(companyData.ElementAtOrDefault(2)) ? string.Empty : "NIP: " + companyData[2];
            // The year goes to index 3 of the page header but index 4 of the report header, where
            // index 3 holds the report title.
            pageHeader[3] = reportHeader[4] = yearText;
            reportHeader[3] = "Obroty rozpoczęcia";
            reportHeader[5] = string.Empty;

            link.PageHeaderTemplate = CreateTemplate(pageHeaderXaml);
            link.PageHeaderData = pageHeader;
            link.ReportHeaderTemplate = CreateTemplate(reportHeaderXaml);
            link.ReportHeaderData = reportHeader;
            link.PageFooterTemplate = CreateTemplate(pageFooterXaml);
            // The footer shows the print date, the product name and the readable version; the
            // footer template binds to it as Content.
            link.PageFooterData = $"Druk:  {DateTime.Now:yyyy-MM-dd} {_applicationInfo.ProductNameWithLineAndCompany} {VersionHelpers.GetReadableVersion(_applicationInfo.ProductVersion)}";

            link.Landscape = false;
            // Margins are given as left, right, top, bottom, so the bottom margin is larger than
            // the others.
            link.Margins = new Margins(20, 20, 20, 35);
            // Static handler; DetachDocumentEvents removes it again in ExportToPdf's finally
            // block.
            link.PrintingSystem.BeforeBuildPages += OnBeforeBuildPages;
        }

        /// <summary>
        /// Tolerates a null link, which happens when the export failed before the composite link
        /// was created.
        /// </summary>
        private static void DetachDocumentEvents(CompositeLink link)
        {
            if (link?.PrintingSystem != null)
            {
                link.PrintingSystem.BeforeBuildPages -= OnBeforeBuildPages;
            }
        }

        /// <summary>
        /// Objects that don't implement IDisposable, and null, are ignored.
        /// </summary>
        private static void DisposeIfDisposable(object instance)
        {
            (instance as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Runs before pages are built. It finds the report header band and marks it to print on
        /// every page except the first.
        /// </summary>
        private static void OnBeforeBuildPages(object sender, EventArgs e)
        {
            if (!(sender is PrintingSystemBase printingSystemBase))
            {
                return;
            }

            // SingleOrDefault throws when more than one report header band exists. The
            // null-conditional chain yields null when any level of the document tree is missing.
            var reportHeaderData = printingSystemBase.PrintingDocument?.Root?.Bands?
                .SingleOrDefault(x => x.Kind == DevExpress.XtraPrinting.Native.DocumentBandKind.ReportHeader);
            if (reportHeaderData != null)
            {
                // When no report header band is found, the document keeps its default header
                // placement.
                reportHeaderData.PrintOn = DevExpress.XtraReports.UI.PrintOnPages.AllPagesExceptFirst;
            }
        }

        /// <summary>
        /// Parses a XAML string into a DataTemplate. The prefixes registered here must cover every
        /// prefix the template strings use, or parsing fails.
        /// </summary>
        private static DataTemplate CreateTemplate(string xaml)
        {
            // An empty assembly list is passed to the type mapper; types are resolved through the
            // namespace mappings added below.
            var context = new ParserContext { XamlTypeMapper = new XamlTypeMapper(Array.Empty<string>()) };
            context.XmlnsDictionary.Add(string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("dxe", "http://schemas.devexpress.com/winfx/2008/xaml/editors");
            context.XmlnsDictionary.Add("dxp", "http://schemas.devexpress.com/winfx/2008/xaml/printing");
            // The cast throws when the XAML root is not a DataTemplate.
            var template = XamlReader.Parse(xaml, context);
            return (DataTemplate)template;
        }

        /// <summary>
        /// Creates a bound column. When addLeftBorder is set, the column gets its own cell and
        /// header styles, which keep it out of the shared style assignment in the view builders.
        /// </summary>
        private static GridColumn CreateTextColumn(string fieldName, string header, double width, bool addLeftBorder = false)
        {
            var column = new GridColumn
            {
                FieldName = fieldName,
                Header = header,
                Width = new GridColumnWidth(width),
                AllowEditing = DevExpress.Utils.DefaultBoolean.True,
            };

            // Column-level styles are created only for the bordered column; every other column
            // gets its style later in the view builder.
            if (addLeftBorder)
            {
                column.PrintCellStyle = CreatePrintCellStyle(addLeftBorder: true);
                column.PrintColumnHeaderStyle = CreatePrintColumnHeaderStyle(addLeftBorder: true);
            }

            return column;
        }

        /// <summary>
        /// Amount columns display values with two decimals through the "n2" display format.
        /// </summary>
        private static GridColumn CreateNumericColumn(string fieldName, string header, double width)
        {
            return new GridColumn
            {
                FieldName = fieldName,
                Header = header,
                Width = new GridColumnWidth(width),
                AllowEditing = DevExpress.Utils.DefaultBoolean.True,
                EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "n2" },
            };
        }

        /// <summary>
        /// The base cell style draws right and bottom borders only, so neighbouring cells don't
        /// double the inner lines. The left-border variant also draws the outer left edge.
        /// </summary>
        private static Style CreatePrintCellStyle(bool addLeftBorder = false)
        {
            var style = new Style(typeof(DevExpress.Xpf.Editors.TextEdit))
            {
                Setters =
                {
                    new Setter(FrameworkElement.MarginProperty, new Thickness(0)),
                    new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch),
                    new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                    new Setter(Control.PaddingProperty, new Thickness(4, 2, 4, 2)),
                    new Setter(Control.FontSizeProperty, PdfGridFontSize),
                },
            };

            // Thickness order is left, top, right, bottom. The top edge comes from the header
            // above or from the previous row's bottom border.
            style.Setters.Add(new Setter(Control.BorderThicknessProperty, addLeftBorder ? new Thickness(1, 0, 1, 1) : new Thickness(0, 0, 1, 1)));
            style.Setters.Add(new Setter(Control.BorderBrushProperty, System.Windows.Media.Brushes.Black));

            // Bolds a grid row whose data object reports IsSyntheticAccount = true when that path
            // resolves against the cell's data context.
            var syntheticAccountTrigger = new DataTrigger
            {
                Binding = new Binding("RowData.Row.IsSyntheticAccount"),
                Value = true,
            };
            syntheticAccountTrigger.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            style.Triggers.Add(syntheticAccountTrigger);

            // Same rule with a direct binding path. A trigger whose path doesn't resolve doesn't
            // fire, so a cell is bold when either path yields true.
            var syntheticAccountValueTrigger = new DataTrigger
            {
                Binding = new Binding("IsSyntheticAccount"),
                Value = true,
            };
            syntheticAccountValueTrigger.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            style.Triggers.Add(syntheticAccountValueTrigger);

            return style;
        }

        /// <summary>
        /// The header style draws all four borders so the header has a top edge. The headers are
        /// grey, bold and centred, and only the first column's variant draws a left border.
        /// </summary>
        private static Style CreatePrintColumnHeaderStyle(bool addLeftBorder = false)
        {
            return new Style(typeof(DevExpress.Xpf.Editors.TextEdit))
            {
                Setters =
                {
                    new Setter(FrameworkElement.MarginProperty, new Thickness(0)),
                    new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch),
                    new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                    new Setter(Control.PaddingProperty, new Thickness(4, 2, 4, 2)),
                    new Setter(Control.FontSizeProperty, PdfGridFontSize),
                    new Setter(Control.BorderThicknessProperty, addLeftBorder ? new Thickness(1, 1, 1, 1) : new Thickness(0, 1, 1, 1)),
                    new Setter(Control.BorderBrushProperty, System.Windows.Media.Brushes.Black),
                    new Setter(Control.BackgroundProperty, System.Windows.Media.Brushes.LightGray),
                    new Setter(Control.FontWeightProperty, FontWeights.Bold),
                    new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                },
            };
        }
    }
}
