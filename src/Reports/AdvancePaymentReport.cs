/*
 * Loads the numbered fields of one declaration into the DeclarationDataField list, builds an A4
 * XtraReport from them, exports it as a PDF into the temp folder and opens that file.
 * PrintAdvancePayment is the only public method: it refills the list first, and every band builder
 * and helper afterwards reads values from that list by FieldNumber through List.Find, so the list
 * must be filled before CreateReport runs. The report places a header band (title, period and tax
 * rate) and one detail band holding a single table of sections B to K between top and bottom
 * margin bands from IPdfReportLayout. Rows come from four small factories that fix column widths,
 * fonts and borders, while the detail builder picks labels, field numbers and, through
 * declarationType, the Miesieczny versus other wording and row count.
 */
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Reports;
using Sage.PL.Common.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Margins = System.Drawing.Printing.Margins;

namespace Sage.PL.FK.Api.ViewLayer.Reports
{
    /// <summary>
    /// An instance reuses one field list for every print, so two PrintAdvancePayment calls running
    /// at the same time on the same instance would share and overwrite it.
    /// </summary>
    public class AdvancePaymentReport : IAdvancePaymentReport
    {
        /// <summary>
        /// Source of the declaration's numbered fields, queried once per print by declaration id.
        /// </summary>
        private readonly IDeclarationDataRepository declarationDataRepository;
        /// <summary>
        /// Supplies shared layout values (widths, fonts, paddings, table locations, row height) and
        /// the ready-made top and bottom margin bands.
        /// </summary>
        private readonly IPdfReportLayout pdfReportLayout;
        /// <summary>
        /// Used only for the year id passed to the top margin band; the file name timestamp reads
        /// DateTime.Now instead.
        /// </summary>
        private readonly IDateProvider dateProvider;

        /// <summary>
        /// Working set of fields for the declaration being printed; public and mutable, so it
        /// reflects the last PrintAdvancePayment call. Every lookup below uses Find on FieldNumber,
        /// which returns the first match, so with duplicate numbers the earlier entry wins, and a
        /// missing number yields null and the following member access throws
        /// NullReferenceException.
        /// </summary>
        public List<DeclarationDataFieldDTO> DeclarationDataField { get; set; }

        /// <summary>
        /// Stores the three dependencies as given with no null checks, so a null one only surfaces
        /// when a print uses it.
        /// </summary>
        public AdvancePaymentReport(
            IDeclarationDataRepository declarationDataRepository,
            IPdfReportLayout pdfReportLayout,
            IDateProvider dateProvider
        )
        {
            this.declarationDataRepository = declarationDataRepository;
            this.pdfReportLayout = pdfReportLayout;
            this.dateProvider = dateProvider;

            // Starts the list empty so the first PrintAdvancePayment can call Clear on it
            // directly.
            DeclarationDataField = new List<DeclarationDataFieldDTO>();
        }           
        /// <summary>
        /// Loads the declaration's fields, builds the report, exports it to a timestamped PDF in
        /// the temp folder and opens it. declarationType only changes wording, the fallback title
        /// and file prefix, and how many period rows section K shows; declarationId only selects
        /// which fields the repository returns.
        /// </summary>
        public void PrintAdvancePayment(long declarationType, long declarationId)
        {
            // Clearing before the refill keeps fields of a previously printed declaration out of
            // the lookups; ToList materialises the repository result before it is copied item by
            // item into the existing list instance.
            DeclarationDataField.Clear();
            declarationDataRepository
                .ReadDeclarationFields(declarationId)
                .ToList()
                .ForEach(x => DeclarationDataField.Add(x));


            // Must run after the list is filled, because the header and detail builders read field
            // values while constructing their tables.
            var report = CreateReport(declarationType);

            // Field 1011 holds the form title; characters not allowed in file names are stripped,
            // so a title 'A/B' becomes 'AB'. The header band reads the title again without this
            // cleanup.
            var formTitle = RemoveInvalidCharacters(GetFormTitle());

            // A non-empty cleaned title becomes the file prefix as is; otherwise the Miesieczny
            // type gets 'Zaliczka_CIT_M_' and every other type 'Zaliczka_CIT_K_'. A title made
            // only of invalid characters also ends up empty here and falls back to these prefixes,
            // while the printed header still shows the raw title.
            var fileName = formTitle.Length > 0 ?
                formTitle
                : declarationType == Convert.ToInt64(DeclarationType.Miesieczny)
                    ? "Zaliczka_CIT_M_"
                    : "Zaliczka_CIT_K_";

            // The day_month_year_hour_minute_second stamp is appended directly after the prefix,
            // so a title 'Report' gives 'Report' immediately followed by the stamp and '.pdf';
            // only the fallback prefixes end in an underscore separator.
            var pdfFilePath = Path.Combine(
                Path.GetTempPath(),
                fileName +
                DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + ".pdf"
            );

            report.ExportToPdf(pdfFilePath);
            // Opens the exported file by its path through Process.Start; the method returns
            // without waiting for the viewer.
            Process.Start(pdfFilePath);
        }

        /// <summary>
        /// Assembles an A4 report with margins of 10 on every side and four bands: the layout's top
        /// margin band (given the current year id cast to int), the header band, the single detail
        /// band and the layout's bottom margin band.
        /// </summary>
        private XtraReport CreateReport(long declarationType)
        {
            var report = new XtraReport { PaperKind = PaperKind.A4 };

            report.Margins = new Margins(10, 10, 10, 10);

            report.Bands.AddRange(new Band[]
            {
                pdfReportLayout.GetTopMarginBandPortrait(
                    (int)dateProvider.GetCurrentYearId()),
                GetReportHeaderBand(declarationType),
                GetDetailReportBand(declarationType),
                pdfReportLayout.GetBottomMarginBandPortrait()
            });

            return report;
        }

        /// <summary>
        /// Returns the StringValue of field 1011 through ToString; PrintAdvancePayment and the
        /// header builder both call it, so field 1011 must be present for either to work, and a
        /// null StringValue makes the ToString call throw.
        /// </summary>
        private string GetFormTitle()
        {
            return DeclarationDataField.Find(x => x.FieldNumber == 1011).StringValue.ToString();
        }

        /// <summary>
        /// Folds over every character from Path.GetInvalidFileNameChars, removing each occurrence
        /// from the running string, so the result keeps all other characters in their original
        /// order; an empty input stays empty.
        /// </summary>
        private string RemoveInvalidCharacters(string fileName)
        {
            return Path
                .GetInvalidFileNameChars()
                .Aggregate(
                    fileName,
                    (current, c) => current.Replace(c.ToString(), string.Empty)
                );
        }

        /// <summary>
        /// Create report header band.
        /// <param name="declarationType"></param>
        /// </summary>
        private ReportHeaderBand GetReportHeaderBand(long declarationType)
        {
            // Builds a two-row table at full portrait width: a bold centered title underlined by a
            // bottom border, then a justified line with the period and tax rate. BeginInit and
            // EndInit bracket the row and cell setup.
            var reportHeaderBand = new ReportHeaderBand();
            var table = new XRTable();
            table.BeginInit();

            table.LocationF = pdfReportLayout.TableHeaderLocationF;

            var firstRow = new XRTableRow();

            // Read again from the list rather than passed in from PrintAdvancePayment, and used
            // without the file-name cleanup, so characters such as slashes appear in the printed
            // title.
            var formTitle = GetFormTitle();

            // An empty title falls back to the Miesieczny or other-type heading, mirroring the
            // fallback file prefix choice in PrintAdvancePayment.
            var title = formTitle.Length > 0 ?
                formTitle
                : declarationType == Convert.ToInt64(DeclarationType.Miesieczny) ?
                   "Zaliczka-CIT/M (miesięczna)"
                   : "Zaliczka-CIT/K (kwartalna)";

            var firstCell = new XRTableCell
            {
                Text = title,
                WidthF = pdfReportLayout.WidthFPortrait,
                TextAlignment = TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontBold,
                Borders = BorderSide.Bottom,
                Padding = pdfReportLayout.TitlePadding
            };

            firstRow.Cells.Add(firstCell);
            table.Rows.Add(firstRow);

            var secondRow = new XRTableRow();

            // The second row's text comes from GetParametersDescription, which reads fields 1020,
            // 1030 and 1680.
            var secondCell = new XRTableCell
            {
                Text = GetParametersDescription(),
                WidthF = pdfReportLayout.WidthFPortrait,
                TextAlignment = TextAlignment.MiddleJustify,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.TitlePadding
            };

            secondRow.Cells.Add(secondCell);
            table.Rows.Add(secondRow);

            // AdjustSize must come before table.HeightF is read below, so the band height follows
            // the actual height of the two rows.
            table.AdjustSize();
            table.EndInit();
            reportHeaderBand.Controls.Add(table);
            // Adds 60 units of blank space below the table before the detail band begins.
            reportHeaderBand.HeightF = table.HeightF + 60;
            return reportHeaderBand;
        }

        /// <summary>
        /// Concatenates the period bounds from the DateValue of fields 1020 and 1030, each
        /// formatted as yyyy-MM-dd, and the tax rate text of field 1680 into one sentence ending in
        /// a full stop. A null DateValue becomes default(DateTime) through GetValueOrDefault and
        /// prints as the minimum DateTime value.
        /// </summary>
        private string GetParametersDescription()
        {
            string parametersDescription;

            parametersDescription =
                  "Okres: od " +
                   DeclarationDataField.Find(x => x.FieldNumber == 1020).DateValue.GetValueOrDefault().ToString("yyyy-MM-dd") +
                  " do " +
                   DeclarationDataField.Find(x => x.FieldNumber == 1030).DateValue.GetValueOrDefault().ToString("yyyy-MM-dd") +
                  ", stawka podatku " +
                  DeclarationDataField.Find(x => x.FieldNumber == 1680).StringValue.ToString() +
                  ".";

            return parametersDescription;
        }

        /// <summary>
        /// Create detail report band.
        /// </summary>
        private DetailBand GetDetailReportBand(long declarationType)
        {
            var detailReportBand = new DetailBand();

            var table = new XRTable();
            table.BeginInit();

            table.LocationF = pdfReportLayout.TableLocationF;

            // Section title rows are a single bold full-width cell with no bottom border; the top
            // border of the next row draws the line under them.
            var tar0 = GetSectionTitleRow(
                "B. Wyliczenia wstępne-wynik finansowy brutto",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar0);


            // Column heading row: the blank first cell keeps the label column empty, and the two
            // headings are centered rather than right-aligned like the amounts beneath them.
            var tar03 = GetCapitalOtherRow(
                "",
                "Kapitałowe",
                "Pozostałe",
                TextAlignment.MiddleCenter,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar03);


            // Each amount is AmountValue formatted with N2, giving group separators and two
            // decimals in the current culture, for example 1234.5 as 1,234.50 under an English
            // culture. Field numbers come in pairs, the first for the Kapitałowe column and the
            // second for Pozostałe, here 1050 and 1060.
            var bar0 = "Przychody";
            var bar01 = DeclarationDataField.Find(x => x.FieldNumber == 1050).AmountValue.ToString("N2");
            var bar02 = DeclarationDataField.Find(x => x.FieldNumber == 1060).AmountValue.ToString("N2");

            var tar04 = GetCapitalOtherRow(
                bar0,
                bar01,
                bar02,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar04);


            var bar1 = "Koszty";
            var bar11 = DeclarationDataField.Find(x => x.FieldNumber == 1070).AmountValue.ToString("N2");
            var bar12 = DeclarationDataField.Find(x => x.FieldNumber == 1080).AmountValue.ToString("N2");

            var tar05 = GetCapitalOtherRow(
                bar1,
                bar11,
                bar12,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar05);

            var bar2 = "Dochód";
            var bar21 = DeclarationDataField.Find(x => x.FieldNumber == 1090).AmountValue.ToString("N2");
            var bar22 = DeclarationDataField.Find(x => x.FieldNumber == 1100).AmountValue.ToString("N2");

            var tar06 = GetCapitalOtherRow(
                bar2,
                bar21,
                bar22,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar06);


            var bar3 = "Strata";
            var bar31 = DeclarationDataField.Find(x => x.FieldNumber == 1110).AmountValue.ToString("N2");
            var bar32 = DeclarationDataField.Find(x => x.FieldNumber == 1120).AmountValue.ToString("N2");

            var tar07 = GetCapitalOtherRow(
                bar3,
                bar31,
                bar32,
                TextAlignment.MiddleRight,
                BorderSide.All);
            table.Rows.Add(tar07);


            var tar08 = GetSectionTitleRow(
                "C. Korekta o przychody i koszty niepodatkowe - różnice trwałe",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar08);


            var tar09 = GetCapitalOtherRow(
                "",
                "Kapitałowe",
                "Pozostałe",
                TextAlignment.MiddleCenter,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar09);


            var cer0 = "Przychody niepodatkowe";
            var cer01 = DeclarationDataField.Find(x => x.FieldNumber == 1130).AmountValue.ToString("N2");
            var cer02 = DeclarationDataField.Find(x => x.FieldNumber == 1140).AmountValue.ToString("N2");

            var tar10 = GetCapitalOtherRow(
                cer0,
                cer01,
                cer02,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar10);


            var cer1 = "Koszty niepodatkowe";
            var cer11 = DeclarationDataField.Find(x => x.FieldNumber == 1150).AmountValue.ToString("N2");
            var cer12 = DeclarationDataField.Find(x => x.FieldNumber == 1160).AmountValue.ToString("N2");

            var tar11 = GetCapitalOtherRow(
                cer1,
                cer11,
                cer12,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar11);


            var cer2 = "Dochód";
            var cer21 = DeclarationDataField.Find(x => x.FieldNumber == 1170).AmountValue.ToString("N2");
            var cer22 = DeclarationDataField.Find(x => x.FieldNumber == 1180).AmountValue.ToString("N2");

            var tar12 = GetCapitalOtherRow(
                cer2,
                cer21,
                cer22,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar12);


            var bar03 = "Strata";
            var bar33 = DeclarationDataField.Find(x => x.FieldNumber == 1190).AmountValue.ToString("N2");
            var bar34 = DeclarationDataField.Find(x => x.FieldNumber == 1200).AmountValue.ToString("N2");

            var tar13 = GetCapitalOtherRow(
                bar03,
                bar33,
                bar34,
                TextAlignment.MiddleRight,
                BorderSide.All);
            table.Rows.Add(tar13);


            var tar14 = GetSectionTitleRow(
                "D. Korekta o przychody i koszty - różnice przejściowe",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar14);

            var tar15 = GetCapitalOtherRow(
                "",
                "Kapitałowe",
                "Pozostałe",
                TextAlignment.MiddleCenter,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar15);

            var dar0 = "Przychody przejściowe+";
            var dar01 = DeclarationDataField.Find(x => x.FieldNumber == 1210).AmountValue.ToString("N2");
            var dar02 = DeclarationDataField.Find(x => x.FieldNumber == 1220).AmountValue.ToString("N2");

            var tar16 = GetCapitalOtherRow(
                dar0,
                dar01,
                dar02,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar16);

            var dar1 = "Koszty przejściowe+";
            var dar11 = DeclarationDataField.Find(x => x.FieldNumber == 1230).AmountValue.ToString("N2");
            var dar12 = DeclarationDataField.Find(x => x.FieldNumber == 1240).AmountValue.ToString("N2");

            var tar17 = GetCapitalOtherRow(
                dar1,
                dar11,
                dar12,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar17);

            var dar2 = "Przychody przejściowe-";
            var dar21 = DeclarationDataField.Find(x => x.FieldNumber == 1250).AmountValue.ToString("N2");
            var dar22 = DeclarationDataField.Find(x => x.FieldNumber == 1260).AmountValue.ToString("N2");

            var tar18 = GetCapitalOtherRow(
                dar2,
                dar21,
                dar22,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar18);

            var dar3 = "Koszty przejściowe-";
            var dar31 = DeclarationDataField.Find(x => x.FieldNumber == 1270).AmountValue.ToString("N2");
            var dar32 = DeclarationDataField.Find(x => x.FieldNumber == 1280).AmountValue.ToString("N2");

            var tar19 = GetCapitalOtherRow(
                dar3,
                dar31,
                dar32,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar19);


            var dar4 = "Dochód";
            var dar41 = DeclarationDataField.Find(x => x.FieldNumber == 1290).AmountValue.ToString("N2");
            var dar42 = DeclarationDataField.Find(x => x.FieldNumber == 1300).AmountValue.ToString("N2");

            var tar20 = GetCapitalOtherRow(
                dar4,
                dar41,
                dar42,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar20);


            var dar5 = "Strata";
            var dar51 = DeclarationDataField.Find(x => x.FieldNumber == 1310).AmountValue.ToString("N2");
            var dar52 = DeclarationDataField.Find(x => x.FieldNumber == 1320).AmountValue.ToString("N2");

            var tar21 = GetCapitalOtherRow(
                dar5,
                dar51,
                dar52,
                TextAlignment.MiddleRight,
                BorderSide.All);
            table.Rows.Add(tar21);


            var tar22 = GetSectionTitleRow(
                "E. Korekta o inne odliczenia",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar22);

            var tar23 = GetCapitalOtherRow(
                "",
                "Kapitałowe",
                "Pozostałe",
                TextAlignment.MiddleCenter,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar23);


            var eop0 = "Przychody +";


            // The first three rows of section E add a description taken from the first field of
            // the pair; a description longer than 50 characters is cut to its first 49 plus '...',
            // so 60 characters become 52, while exactly 50 stays whole. A null description makes
            // ?.Length null, the comparison false, and the value goes through ToStringSafeNull.
            var tar24 = GetCapitalOtherWithDescriptionRow(
                eop0,
                DeclarationDataField.Find(x => x.FieldNumber == 1330).Description?.Length > 50
                    ? DeclarationDataField.Find(x => x.FieldNumber == 1330).Description.Substring(0, 49) + "..."
                    : DeclarationDataField.Find(x => x.FieldNumber == 1330).Description.ToStringSafeNull()
                ,
                DeclarationDataField.Find(x => x.FieldNumber == 1330).AmountValue.ToString("N2"),
                DeclarationDataField.Find(x => x.FieldNumber == 1340).AmountValue.ToString("N2"),
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar24);

            var eop1 = "Koszty +";
            
            var tar25 = GetCapitalOtherWithDescriptionRow(
                eop1,
                DeclarationDataField.Find(x => x.FieldNumber == 1350).Description?.Length > 50
                    ? DeclarationDataField.Find(x => x.FieldNumber == 1350).Description.Substring(0, 49) + "..."
                    : DeclarationDataField.Find(x => x.FieldNumber == 1350).Description.ToStringSafeNull()
                ,
                DeclarationDataField.Find(x => x.FieldNumber == 1350).AmountValue.ToString("N2"),
                DeclarationDataField.Find(x => x.FieldNumber == 1360).AmountValue.ToString("N2"),
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar25);

            var eop2 = "Przychody -";

            var tar26 = GetCapitalOtherWithDescriptionRow(
                eop2,
                DeclarationDataField.Find(x => x.FieldNumber == 1370).Description?.Length > 50
                    ? DeclarationDataField.Find(x => x.FieldNumber == 1370).Description.Substring(0, 49) + "..."
                    : DeclarationDataField.Find(x => x.FieldNumber == 1370).Description.ToStringSafeNull()
                ,
                DeclarationDataField.Find(x => x.FieldNumber == 1370).AmountValue.ToString("N2"),
                DeclarationDataField.Find(x => x.FieldNumber == 1380).AmountValue.ToString("N2"),
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar26);

            var eop3 = "Koszty -";

            var tar27 = GetCapitalOtherWithDescriptionRow(
                eop3,
                DeclarationDataField.Find(x => x.FieldNumber == 1390).Description?.Length > 50
                    ? DeclarationDataField.Find(x => x.FieldNumber == 1390).Description.Substring(0, 49) + "..."
                    : DeclarationDataField.Find(x => x.FieldNumber == 1390).Description.ToStringSafeNull()
                ,
                DeclarationDataField.Find(x => x.FieldNumber == 1390).AmountValue.ToString("N2"),
                DeclarationDataField.Find(x => x.FieldNumber == 1400).AmountValue.ToString("N2"),
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar27);

            // The Dochód and Strata rows of section E carry no description and use the three-cell
            // layout, whose 570-unit label spans both the label and description columns of the
            // rows above.
            var eop4 = "Dochód";
            var eop41 = DeclarationDataField.Find(x => x.FieldNumber == 1410).AmountValue.ToString("N2");
            var eop42 = DeclarationDataField.Find(x => x.FieldNumber == 1420).AmountValue.ToString("N2");

            var tar28 = GetCapitalOtherRow(
                eop4,
                eop41,
                eop42,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar28);

            var eop5 = "Strata";
            var eop51 = DeclarationDataField.Find(x => x.FieldNumber == 1430).AmountValue.ToString("N2");
            var eop52 = DeclarationDataField.Find(x => x.FieldNumber == 1440).AmountValue.ToString("N2");

            var tar29 = GetCapitalOtherRow(
                eop5,
                eop51,
                eop52,
                TextAlignment.MiddleRight,
                BorderSide.All);
            table.Rows.Add(tar29);

            var tar30 = GetSectionTitleRow(
                "F. Korekta o różnice kursowe",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar30);

            // Bold marks the two subtotal rows of section F (fields 1450 and 1490); the three rows
            // after each use the regular font for their components.
            var tar31 = GetTitleWithValueRow(
                "Korekta przychodów o różnice kursowe",
                DeclarationDataField.Find(x => x.FieldNumber == 1450).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontBold);
            table.Rows.Add(tar31);

            var tar32 = GetTitleWithValueRow(
                "Różnice kursowe wynikowe od przychodów",
                DeclarationDataField.Find(x => x.FieldNumber == 1460).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar32);

            var tar33 = GetTitleWithValueRow(
                "Różnice kursowe bilansowe od przychodów",
                DeclarationDataField.Find(x => x.FieldNumber == 1470).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar33);

            var tar34 = GetTitleWithValueRow(
                "Różnice kursowe podatkowe dodatnie",
                DeclarationDataField.Find(x => x.FieldNumber == 1480).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar34);

            var tar35 = GetTitleWithValueRow(
                "Korekta kosztów o różnice kursowe",
                DeclarationDataField.Find(x => x.FieldNumber == 1490).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontBold);
            table.Rows.Add(tar35);

            var tar36 = GetTitleWithValueRow(
                "Różnice kursowe wynikowe od kosztów",
                DeclarationDataField.Find(x => x.FieldNumber == 1500).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar36);

            var tar37 = GetTitleWithValueRow(
                "Różnice kursowe bilansowe od kosztów",
                DeclarationDataField.Find(x => x.FieldNumber == 1510).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar37);

            var tar38 = GetTitleWithValueRow(
                "Różnice kursowe podatkowe ujemne",
                DeclarationDataField.Find(x => x.FieldNumber == 1520).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar38);

            var tar39 = GetTitleWithValueRow(
                "Dochód",
                DeclarationDataField.Find(x => x.FieldNumber == 1530).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar39);

            var tar40 = GetTitleWithValueRow(
                "Strata",
                DeclarationDataField.Find(x => x.FieldNumber == 1540).AmountValue.ToString("N2"),
                BorderSide.All,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar40);


            var tar41 = GetSectionTitleRow(
                "G. Korekta o odliczoną stratę z lat ubiegłych",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar41);

            var tar42 = GetCapitalOtherRow(
                "",
                "Kapitałowe",
                "Pozostałe",
                TextAlignment.MiddleCenter,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar42);

            var gor0 = "Odliczona strata";
            var gor01 = DeclarationDataField.Find(x => x.FieldNumber == 1550).AmountValue.ToString("N2");
            var gor02 = DeclarationDataField.Find(x => x.FieldNumber == 1560).AmountValue.ToString("N2");

            var tar43 = GetCapitalOtherRow(
                gor0,
                gor01,
                gor02,
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar43);


            var gor1 = "Dochód";
            var gor11 = DeclarationDataField.Find(x => x.FieldNumber == 1570).AmountValue.ToString("N2");
            var gor12 = DeclarationDataField.Find(x => x.FieldNumber == 1580).AmountValue.ToString("N2");

            var tar44 = GetCapitalOtherRow(
                gor1,
                gor11,
                gor12,
                TextAlignment.MiddleRight,
                BorderSide.All);
            table.Rows.Add(tar44);

            var tar45 = GetSectionTitleRow(
                "H. Podstawa opodatkowania",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar45);

            var tar46 = GetTitleWithValueRow(
                "Podstawa opodatkowania",
                DeclarationDataField.Find(x => x.FieldNumber == 1590).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar46);

            // Fields 1591/1592, 1601/1602 and 1671/1672 fall between the steps of ten and carry
            // the 19% and 9% split of the total printed just before them.
            var tar47 = GetTitleWithValueRow(
                "Podstawa opodatkowania dla stawki 19%",
                DeclarationDataField.Find(x => x.FieldNumber == 1591).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar47);

            var tar48 = GetTitleWithValueRow(
                "Podstawa opodatkowania dla stawki 9%",
                DeclarationDataField.Find(x => x.FieldNumber == 1592).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar48);

            var tar49 = GetTitleWithValueRow(
                "Strata",
                DeclarationDataField.Find(x => x.FieldNumber == 1600).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar49);

            var tar50 = GetTitleWithValueRow(
                "Strata dla stawki 19%",
                DeclarationDataField.Find(x => x.FieldNumber == 1601).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar50);

            var tar51 = GetTitleWithValueRow(
                "Strata dla stawki 9%",
                DeclarationDataField.Find(x => x.FieldNumber == 1602).AmountValue.ToString("N2"),
                BorderSide.All,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar51);

            var tar52 = GetSectionTitleRow(
                "I. Korekta o złe długi",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar52);

            var tar53 = GetTitleWithValueRow(
                "Wartość wierzytelności zmniejszających podstawę opodatkowania",
                DeclarationDataField.Find(x => x.FieldNumber == 1610).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar53);

            var tar54 = GetTitleWithValueRow(
                "Wartość zobowiązań zwiększających podstawę opodatkowania",
                DeclarationDataField.Find(x => x.FieldNumber == 1620).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar54);

            var tar55 = GetTitleWithValueRow(
                "Wartość wierzytelności zwiększających podstawę opodatkowania",
                DeclarationDataField.Find(x => x.FieldNumber == 1630).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar55);

            var tar56 = GetTitleWithValueRow(
                "Wartość zobowiązań zmniejszających podstawę opodatkowania",
                DeclarationDataField.Find(x => x.FieldNumber == 1640).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar56);

            var tar57 = GetTitleWithValueRow(
                "Podstawa opodatkowania",
                DeclarationDataField.Find(x => x.FieldNumber == 1650).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar57);

            var tar58 = GetTitleWithValueRow(
                "Strata",
                DeclarationDataField.Find(x => x.FieldNumber == 1660).AmountValue.ToString("N2"),
                BorderSide.All,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar58);

            var tar59 = GetSectionTitleRow(
                "J. Wyliczenie zaliczki",
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar59);

            var tar60 = GetTitleWithValueRow(
                "Podstawa opodatkowania (po zaokrągleniu do pełnych złotych)",
                DeclarationDataField.Find(x => x.FieldNumber == 1670).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar60);

            var tar61 = GetTitleWithValueRow(
                "Podstawa opodatkowania dla 19% (po zaokrągleniu do pełnych złotych)",
                DeclarationDataField.Find(x => x.FieldNumber == 1671).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar61);

            var tar62 = GetTitleWithValueRow(
                "Podstawa opodatkowania dla 9% (po zaokrągleniu do pełnych złotych)",
                DeclarationDataField.Find(x => x.FieldNumber == 1672).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar62);

            // The tax rate is the StringValue text of field 1680, the same value the header
            // sentence uses, so it is printed as stored rather than N2-formatted.
            var tar63 = GetTitleWithValueRow(
                "Stawka podatku",
                DeclarationDataField.Find(x => x.FieldNumber == 1680).StringValue.ToString(),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar63);

            var tar64 = GetTitleWithValueRow(
                "Podatek",
                DeclarationDataField.Find(x => x.FieldNumber == 1690).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar64);

            var tar65 = GetTitleWithValueRow(
                "Wyliczona zaliczka za miesiąc",
                DeclarationDataField.Find(x => x.FieldNumber == 1700).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar65);

            var tar66 = GetTitleWithValueRow(
                "Zapłacone zaliczki w roku",
                DeclarationDataField.Find(x => x.FieldNumber == 1710).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar66);

            // Four wording pieces chosen by declaration type fill the labels that follow: x1 for
            // the single-period rows, x2 for the summary heading (with its leading space), x3 for
            // the period column heading and x4 for the section K title.
            string x1;
            string x2;
            string x3;
            string x4;
            if (declarationType == Convert.ToInt64(DeclarationType.Miesieczny))
            {
                x1 = "miesiąc"; x2 = " MIESIĘCY"; x3 = "Miesiące"; x4 = "miesiącach";
            }
            else
            {
                x1 = "kwartał"; x2 = " KWARTAŁÓW"; x3 = "Kwartały"; x4 = "kwartałach";
            }

            // Fields 1720 and 1730 start the stride-20 pattern used by section K: computed amount
            // at 1720 + 20*i and paid amount at 1730 + 20*i, with these two rows acting as index
            // 0.
            var tar67 = GetTitleWithValueRow(
                "Zaliczka do zapłaty za wyliczony " + x1,
                DeclarationDataField.Find(x => x.FieldNumber == 1720).AmountValue.ToString("N2"),
                BorderSide.Left | BorderSide.Top | BorderSide.Right,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar67);

            var tar68 = GetTitleWithValueRow(
                "Zaliczka zapłacona za wyliczony " + x1,
                DeclarationDataField.Find(x => x.FieldNumber == 1730).AmountValue.ToString("N2"),
                BorderSide.All,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar68);

            var tar69 = GetSectionTitleRow(
                "ZESTAWIENIE DLA " + x2,
                TextAlignment.MiddleCenter);
            table.Rows.Add(tar69);

            var tar70 = GetSectionTitleRow(
                "K. Zaliczki zapłacone w " + x4,
                TextAlignment.MiddleLeft);
            table.Rows.Add(tar70);

            var tar71 = GetCapitalOtherRow(
                x3,
                "Wyliczone",
                "Zapłacone",
                TextAlignment.MiddleCenter,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar71);

            // Remembers the last loop index so the total and difference rows can continue the same
            // field sequence after the loop.
            var rowNumber = 0;

            if (declarationType == Convert.ToInt64(DeclarationType.Miesieczny))
            {

                // The Miesieczny type lists 23 periods, i from 1 to 23. Row i reads computed 1700
                // + (i+1)*20 and paid 1730 + i*20, so i = 1 gives 1740 and 1750, and i = 23 gives
                // 2180 and 2190.
                for (var i = 1; i < 24; i++)
                {
                    var tar72 = GetCapitalOtherRow(
                        "Miesiąc " + (i).ToString(),
                        DeclarationDataField.Find(x => x.FieldNumber == 1700 + ((i + 1) * 20)).AmountValue.ToString("N2"),
                        DeclarationDataField.Find(x => x.FieldNumber == 1730 + (i * 20)).AmountValue.ToString("N2"),
                        TextAlignment.MiddleRight,
                        BorderSide.Left | BorderSide.Top | BorderSide.Right);
                    table.Rows.Add(tar72);

                    rowNumber = i;
                }
            }
            else
            {

                // Every other type lists 7 periods with the same field formula, so the last row, i
                // = 7, reads 1860 and 1870.
                for (var i = 1; i < 8; i++)
                {
                    var tar72 = GetCapitalOtherRow(
                        "Kwartał " + (i).ToString(),
                        DeclarationDataField.Find(x => x.FieldNumber == 1700 + ((i + 1) * 20)).AmountValue.ToString("N2"),
                        DeclarationDataField.Find(x => x.FieldNumber == 1730 + (i * 20)).AmountValue.ToString("N2"),
                        TextAlignment.MiddleRight,
                        BorderSide.Left | BorderSide.Top | BorderSide.Right);
                    table.Rows.Add(tar72);

                    rowNumber = i;
                }
            }

            // Continues the sequence one step past the last period: with rowNumber 23 it reads
            // 2200 and 2210, with rowNumber 7 it reads 1880 and 1890.
            var tar73 = GetCapitalOtherRow(
                "Suma zaliczek narastająco ",
                DeclarationDataField.Find(x => x.FieldNumber == 1700 + ((rowNumber + 2) * 20)).AmountValue.ToString("N2"),
                DeclarationDataField.Find(x => x.FieldNumber == 1730 + ((rowNumber + 1) * 20)).AmountValue.ToString("N2"),
                TextAlignment.MiddleRight,
                BorderSide.Left | BorderSide.Top | BorderSide.Right);
            table.Rows.Add(tar73);

            // One step further gives the difference field, 1700 + (rowNumber+3)*20, which is 2220
            // for Miesieczny and 1900 otherwise.
            var tar74 = GetTitleWithValueRow(
                "Różnica między wyliczonymi a zapłaconymi zaliczkami w roku",
                DeclarationDataField.Find(x => x.FieldNumber == 1700 + ((rowNumber + 3) * 20)).AmountValue.ToString("N2"),
                BorderSide.All,
                pdfReportLayout.FontRegular);
            table.Rows.Add(tar74);


            // AdjustSize before HeightF is read makes the detail band exactly as tall as the
            // finished table.
            table.AdjustSize();
            table.EndInit();
            detailReportBand.Controls.Add(table);
            detailReportBand.HeightF = table.HeightF;

            return detailReportBand;
        }

        /// <summary>
        /// The row height is fixed at 20 while the cell takes pdfReportLayout.RowHeightF; the
        /// single cell spans WidthFPortrait and always uses the bold font, with alignment left to
        /// the caller, which centers only the summary heading.
        /// </summary>
        private XRTableRow GetSectionTitleRow(string cell, TextAlignment textAlignment)
        {
            var tableRow = new XRTableRow { HeightF = 20F };

            var titleCell = new XRTableCell
            {
                Text = cell,
                HeightF = pdfReportLayout.RowHeightF,
                WidthF = pdfReportLayout.WidthFPortrait,
                TextAlignment = textAlignment,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding,
                Borders = BorderSide.Left | BorderSide.Top | BorderSide.Right,
            };

            tableRow.Cells.Add(titleCell);

            return tableRow;
        }

        /// <summary>
        /// Three cells of fixed widths 570, 100 and 100, 770 in total. The label cell is always
        /// left-aligned; the caller's alignment applies only to the two value cells, and the one
        /// border setting is applied to all three cells.
        /// </summary>
        private XRTableRow GetCapitalOtherRow(string cell1, string cell2, string cell3, TextAlignment textAlignment,
            BorderSide borderSide)
        {
            var tableRow = new XRTableRow { HeightF = 20F };

            var titleCell = new XRTableCell
            {
                Text = cell1,
                WidthF = 570F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(titleCell);

            var capitalCell = new XRTableCell
            {
                Text = cell2,
                WidthF = 100F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = textAlignment,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(capitalCell);

            var otherCell = new XRTableCell
            {
                Text = cell3,
                WidthF = 100F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = textAlignment,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(otherCell);

            return tableRow;
        }

        /// <summary>
        /// The label width is WidthFPortrait minus 100, so label and value together fill
        /// WidthFPortrait; the value cell lines up with the last column of the three-cell rows when
        /// WidthFPortrait is 770. The font argument affects only the label, and the value always
        /// uses the regular font.
        /// </summary>
        private XRTableRow GetTitleWithValueRow(string cell1, string cell2, BorderSide borderSide, Font font)
        {
            var tableRow = new XRTableRow { HeightF = 20F };

            var titleCell = new XRTableCell
            {
                Text = cell1,
                WidthF = pdfReportLayout.WidthFPortrait - 100,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = TextAlignment.MiddleLeft,
                Font = font,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(titleCell);

            var valueCell = new XRTableCell
            {
                Text = cell2,
                WidthF = 100F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(valueCell);

            return tableRow;
        }

        /// <summary>
        /// Splits the 570-unit label column of GetCapitalOtherRow into a 70-unit label and a
        /// 500-unit description, so the two 100-unit amount columns stay aligned with the other
        /// rows of section E.
        /// </summary>
        private XRTableRow GetCapitalOtherWithDescriptionRow(string cell1, string cell2, string cell3, string cell4, TextAlignment textAlignment,
            BorderSide borderSide)
        {
            var tableRow = new XRTableRow { HeightF = 20F };

            var titleCell = new XRTableCell
            {
                Text = cell1,
                WidthF = 70F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(titleCell);

            // The description cell is always left-aligned like the label, whatever alignment the
            // caller passes for the amounts.
            var otherCell0 = new XRTableCell
            {
                Text = cell2,
                WidthF = 500F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(otherCell0);


            var capitalCell = new XRTableCell
            {
                Text = cell3,
                WidthF = 100F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = textAlignment,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(capitalCell);

            var otherCell = new XRTableCell
            {
                Text = cell4,
                WidthF = 100F,
                HeightF = pdfReportLayout.RowHeightF,
                TextAlignment = textAlignment,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,
                Borders = borderSide
            };

            tableRow.Cells.Add(otherCell);

            return tableRow;
        }  
    }
}
