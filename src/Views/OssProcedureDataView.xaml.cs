/*
 * Builds a worksheet in a DevExpress spreadsheet control from a list of OSSDetailedDataDTO
 * records, laid out as sections C.2 to C.7 with headers, data rows, totals and collapsible row
 * outlines. The view model raises LoadData with the records, period and year. ViewModel_LoadData
 * then opens a batch update and writes every section from top to bottom. A running row index,
 * advanced by pre-increment or passed by ref to AddHeaderRow, decides where each header, data row
 * and summary row lands. Records at tiers 0, 1 and 2 form a nesting whose outline groups are
 * tracked in two shared start indices and closed when the tier drops or a section ends. The Loaded
 * handler ends the batch update.
 */
using Sage.PL.Common.Interfaces.Controls;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Linq;
using Color = System.Drawing.Color;
using System;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class OssProcedureDataView : UserControl
    {
        /// <summary>
        /// Public field holding the view model that raises LoadData and owns ShowWaitIndicator,
        /// which the two handlers use as the flag for an open BeginUpdate.
        /// </summary>
        public OssProcedureDataViewModel ViewModel;

        /// <summary>
        /// The Loaded subscription must stay in place, because a load that arrives before the
        /// control is loaded is only finished by that event.
        /// </summary>
        public OssProcedureDataView(OssProcedureDataViewModel ossProcedureDataViewModel)
        {
            InitializeComponent();
            ViewModel = ossProcedureDataViewModel;
            ViewModel.LoadData += ViewModel_LoadData;
            spreadSheetControl.Loaded += SpreadSheetControl_Loaded;
            DataContext = ViewModel;
        }

        /// <summary>
        /// Ends the batch update only when a load has started one, so repeated Loaded events, or a
        /// Loaded event with no load pending, do nothing. Clearing the flag keeps EndUpdate from
        /// being called twice for one BeginUpdate.
        /// </summary>
        private void SpreadSheetControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ShowWaitIndicator)
            {
                spreadSheetControl.EndUpdate();
                ViewModel.ShowWaitIndicator = false;
            }
        }

        /// <summary>
        /// Writes the whole report into the active worksheet, one section after another, moving
        /// rowIndex forward as it goes. When any section-50 record exists, sections C.2, C.3, C.4,
        /// C.6 and C.7 shift their columns right by 2. That puts their EUR VAT column at 8, the
        /// same column the correction section C.5 uses.
        /// </summary>
        private void ViewModel_LoadData(IEnumerable<OSSDetailedDataDTO> data, short period, short year)
        {
            ViewModel.ShowWaitIndicator = true;
            // Paired with EndUpdate in SpreadSheetControl_Loaded, which runs on the first Loaded
            // and again at the end of a push into a control already loaded.
            spreadSheetControl.BeginUpdate();
            // With summary rows above, each outline group's expand button sits on the row just
            // above the group, which is the parent record's data row.
            spreadSheetControl.ActiveWorksheet.OutlineOptions.SummaryRowsBelow = false;
            ((SheetView)spreadSheetControl.ActiveWorksheet.ActiveView).Orientation = PageOrientation.Landscape;
            spreadSheetControl.ActiveWorksheet.Name = "Dane do VIU-DO ";
            // Period is read as a zero-based quarter: 0 and any value outside 1 to 3 give I, and
            // 1, 2 and 3 give II, III and IV. With period 2, the text appended to the sheet name
            // starts with III kw. and is followed by the year.
            string qrt = period == 3 ? "IV" : period == 2 ? "III" : period == 1 ? "II" : "I";
            spreadSheetControl.ActiveWorksheet.Name += $"{qrt} kw.{year}";

            // Shared across every section and never reset. A null value makes the lifted
            // comparisons with it false, so on the very first record only tier 0 or 1 produces a
            // header row.
            byte? lastTier = null;
            int rowIndex = 0;
            // Row of the open tier-1 and tier-2 header rows that begin the current outline groups,
            // or -1 when no group is open. AddHeaderRow sets them and the closing branches reset
            // them.
            var currentTier1StartIndex = -1;
            var currentTier2StartIndex = -1;
            Color headerBackground = Color.White;
            // Any section-50 record makes the layout a correction one, with the extra section C.5
            // and the 2-column shift elsewhere.
            var isCorrection = data.Any(d => d.section == 50);
            // Tier-0 headers for sections 20 and 30. AddHeaderRow skips one column after the first
            // name in section 20 because the country cell there is merged over two columns. The
            // sixth header then lands at offset 6, the column the summary rows use for amounts.
            List<string> sectionTier0Headers = new List<string> { "Kraj dostawy", "Rodzaj dostawy", "Rodzaj stawki VAT", "Stawka VAT", "Podstawa opodatkowania w EUR", "Kwota podatku VAT w EUR" };
            List<string> sectionTier1Headers = new List<string> { "Kurs EUR", "Waluta", "Podstawa opodatkowania", "Kwota podatku VAT" };
            List<string> sectionTier2Headers = new List<string> { "Bufor", "Znacznik", "Okres rejestru", "Data dokumentu", "Data operacji gosp.", "Numer ewidencyjny dokumentu", "Numer dokumentu", "Treść dokumentu", "JPK_V7", "Kraj kontrahenta", "NIP kontrahenta", "Nazwa kontrahenta", "Numer kontrahenta" };

            spreadSheetControl.ActiveWorksheet.Rows.Insert(rowIndex);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].SetValue("Sekcja C.2");
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].Style.Font.Bold = true;
            // Records are used in enumeration order, and tiers are expected to nest: each tier-1
            // or tier-2 record follows its parent.
            if (data.Any(d => d.section == 20))
            {
                foreach (var detailedData in data.Where(d => d.section == 20))
                {
                    // Records without a tier are skipped entirely and do not change lastTier.
                    if (detailedData.tier is { })
                    {
                        // A header row is emitted before every tier-0 and tier-1 record. A tier-2
                        // header is emitted only on entering tier 2, so a run of tier-2 records
                        // shares one header.
                        if (detailedData.tier == (byte)0 || detailedData.tier == 1 || detailedData.tier > lastTier)
                        {
                            headerBackground = GetHeaderBackground(detailedData.tier ?? 255);
                            AddHeaderRow((byte)detailedData.section!, (int)detailedData.tier!, ref rowIndex, isCorrection ? 2 : 0, headerBackground, ref currentTier1StartIndex, ref currentTier2StartIndex, sectionTier0Headers, sectionTier1Headers, sectionTier2Headers);
                        }
                        // AddHeaderRow has already advanced rowIndex to the new header row, so the
                        // ranges below are measured from it. rowIndex - 1 ends a group just before
                        // that header. A drop to tier 0 ends the tier-1 group at rowIndex itself.
                        if (detailedData.tier < lastTier)
                        {
                            if (lastTier == 2 && currentTier2StartIndex >= 0)
                            {
                                spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier2StartIndex, rowIndex - 1, true);
                                currentTier2StartIndex = -1;
                                if (detailedData.tier == 0)
                                {
                                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex, true);
                                    currentTier1StartIndex = -1;
                                }
                            }
                            else if (lastTier == 1 && currentTier1StartIndex >= 0)
                            {
                                // From tier 1 straight to tier 0 the group ends at the new header
                                // row. From tier 1 to tier 1 this branch is not reached, because
                                // the tier did not drop.
                                spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, (rowIndex - (detailedData.tier == 0 ? 0 : 1)), true);
                                currentTier1StartIndex = -1;
                            }
                        }
                        // Recorded before the row is written, so the next record compares its tier
                        // with this one.
                        lastTier = (byte)detailedData.tier;
                        // In this section the row is inserted only inside AddRow. The C.3 and C.5
                        // loops insert it once more before calling AddRow.
                        AddRow(detailedData, ++rowIndex, isCorrection ? 2 : 0);
                    }
                }
                // Closes any groups still open when the section's records run out, ending them at
                // the last data row. The resets to -1 stop the next section from closing groups
                // again when it sees a lower tier than the lastTier it inherits.
                if (lastTier is >= 2 && currentTier2StartIndex >= 0)
                {
                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier2StartIndex, rowIndex, true);
                    currentTier2StartIndex = -1;
                }
                if (lastTier is >= 1 && currentTier1StartIndex >= 0)
                {
                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex, true);
                    currentTier1StartIndex = -1;
                }
                spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            }
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            // Totals come from the first record of section 21, 22 and so on, or 0 when there is
            // none. AddSummaryRow writes them into a fixed row of description and amount.
            AddSummaryRow(data, rowIndex, isCorrection ? 2 : 0, 21, "Całkowita kwota należnego podatku VAT z tytułu świadczonych usług (13)");
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            AddSummaryRow(data, rowIndex, isCorrection ? 2 : 0, 22, "Całkowita kwota należnego podatku VAT z tytułu dostaw towarów (14)");
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);

            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].SetValue("Sekcja C.3");
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].Style.Font.Bold = true;
            if (data.Any(d => d.section == 30))
            {
                // Adds a shipping-country column after the delivery country, so section 30 uses
                // seven unmerged tier-0 columns and keeps VAT in EUR at offset 6. The change stays
                // in the list for the rest of this load.
                sectionTier0Headers.Insert(1, "Kraj wysyłki");
                foreach (var detailedData in data.Where(d => d.section == 30))
                {
                    if (detailedData.tier is { })
                    {
                        if (detailedData.tier == (byte)0 || detailedData.tier == 1 || detailedData.tier > lastTier)
                        {
                            headerBackground = GetHeaderBackground(detailedData.tier ?? 255);
                            AddHeaderRow((byte)detailedData.section!, (int)detailedData.tier!, ref rowIndex, isCorrection ? 2 : 0, headerBackground, ref currentTier1StartIndex, ref currentTier2StartIndex, sectionTier0Headers, sectionTier1Headers, sectionTier2Headers);
                        }
                        if (detailedData.tier < lastTier)
                        {
                            if (lastTier == 2 && currentTier2StartIndex >= 0)
                            {
                                spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier2StartIndex, rowIndex - 1, true);
                                currentTier2StartIndex = -1;
                                if (detailedData.tier == 0)
                                {
                                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex, true);
                                    currentTier1StartIndex = -1;
                                }
                            }
                            else if (lastTier == 1 && currentTier1StartIndex >= 0)
                            {
                                spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex - (detailedData.tier == 0 ? 0 : 1), true);
                                currentTier1StartIndex = -1;
                            }
                        }
                        lastTier = (byte)detailedData.tier;
                        // The row is inserted here and again inside AddRow, both at the same
                        // index.
                        spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
                        AddRow(detailedData, rowIndex, isCorrection ? 2 : 0);
                    }
                }
                if (lastTier is >= 2 && currentTier2StartIndex >= 0)
                {
                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier2StartIndex, rowIndex, true);
                    currentTier2StartIndex = -1;
                }
                if (lastTier is >= 1 && currentTier1StartIndex >= 0)
                {
                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex, true);
                    currentTier1StartIndex = -1;
                }
                spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            }
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            AddSummaryRow(data, rowIndex, isCorrection ? 2 : 0, 31, "Całkowita kwota należnego podatku VAT z tytułu świadczonych usług (15)");
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            AddSummaryRow(data, rowIndex, isCorrection ? 2 : 0, 32, "Całkowita kwota należnego podatku VAT z tytułu dostaw towarów (16)");
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);

            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].SetValue("Sekcja C.4");
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            AddSummaryRow(data, rowIndex, isCorrection ? 2 : 0, 40, "Całkowita kwota należnego podatku VAT (17)");
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);

            // The header lists are rebuilt for the correction layout: correction year and quarter
            // first, then the location columns. The tier-1 list holds the full row, so a tier-1 or
            // tier-2 header in this section starts at column 0 with no tier-0 part.
            if (isCorrection)
            {
                sectionTier0Headers = new List<string> { "Rok korekty", "Kwartał korekty", "Kraj dostawy", "Kwota podatku VAT w EUR" };
                sectionTier1Headers = new List<string> { "Rok korekty", "Kwartał korekty", "Kraj dostawy", "Kraj wysyłki", "Rodzaj dostawy", "Rodzaj stawki VAT", "Stawka VAT", "Podstawa opodatkowania w EUR", "Kwota podatku VAT w EUR", "Kurs EUR", "Waluta", "Podstawa opodatkowania", "Kwota podatku VAT" };
                sectionTier2Headers = new List<string> { "Bufor", "Znacznik", "Okres rejestru", "Data dokumentu", "Data operacji gosp.", "Numer ewidencyjny dokumentu", "Numer dokumentu", "Treść dokumentu", "JPK_V7", "Kraj kontrahenta", "NIP kontrahenta", "Nazwa kontrahenta", "Numer kontrahenta" };
                spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].SetValue("Sekcja C.5");
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].Style.Font.Bold = true;
                // The records are written with no column shift. AddHeaderRow and AddRow assume
                // offset 0 here, for example when placing the tier-0 VAT header at column 8.
                foreach (var detailedData in data.Where(d => d.section == 50))
                {
                    if (detailedData.tier is { })
                    {
                        if (detailedData.tier == (byte)0 || detailedData.tier == 1 || detailedData.tier > lastTier)
                        {
                            headerBackground = GetHeaderBackground(detailedData.tier ?? 255);
                            AddHeaderRow((byte)detailedData.section!, (int)detailedData.tier!, ref rowIndex, 0, headerBackground, ref currentTier1StartIndex, ref currentTier2StartIndex, sectionTier0Headers, sectionTier1Headers, sectionTier2Headers);
                        }
                        if (detailedData.tier < lastTier)
                        {
                            if (lastTier == 2 && currentTier2StartIndex >= 0)
                            {
                                spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier2StartIndex, rowIndex - 1, true);
                                currentTier2StartIndex = -1;
                                if (detailedData.tier == 0)
                                {
                                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex, true);
                                    currentTier1StartIndex = -1;
                                }
                            }
                            else if (lastTier == 1 && currentTier1StartIndex >= 0)
                            {
                                spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex - (detailedData.tier == 0 ? 0 : 1), true);
                                currentTier1StartIndex = -1;
                            }
                        }
                        lastTier = (byte)detailedData.tier;
                        spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
                        AddRow(detailedData, rowIndex, 0);
                    }
                }
                if (lastTier is >= 2 && currentTier2StartIndex >= 0)
                {
                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier2StartIndex, rowIndex, true);
                    currentTier2StartIndex = -1;
                }
                if (lastTier is >= 1 && currentTier1StartIndex >= 0)
                {
                    spreadSheetControl.ActiveWorksheet.Rows.Group(currentTier1StartIndex, rowIndex, true);
                    currentTier1StartIndex = -1;
                }
                spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            }

            // Section C.6 is written only when section-60 records exist. Each of them becomes a
            // left-aligned row whose label is its delivery country and whose value is its EUR VAT.
            if (data.Any(d => d.section == 60))
            {
                spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].SetValue("Sekcja C.6");
                spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
                headerBackground = GetHeaderBackground(0);
                // Merges the 6 label columns so the country header lines up with the country text
                // in the rows below. The amount header then goes at offset 6.
                MergeCells(isCorrection ? 2 : 0, rowIndex, 6, SpreadsheetHorizontalAlignment.Left);
                AddHeader("Kraj dostawy", rowIndex, isCorrection ? 2 : 0, headerBackground);
                AddHeader("Kwota podatku VAT w EUR z korektą", rowIndex, isCorrection ? 8 : 6, headerBackground);
                foreach (var detailedData in data.Where(d => d.section == 60))
                {
                    spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
                    AddSummaryRow(detailedData, rowIndex, isCorrection ? 2 : 0, 60, detailedData.krajDostawy);
                }
                spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            }

            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, 0].SetValue("Sekcja C.7");
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            AddSummaryRow(data, rowIndex, isCorrection ? 2 : 0, 70, "Całkowita kwota należnego podatku VAT do wpłaty (18)");
            // AutoFit runs first. The loop then raises any of the first columns, up to and
            // including the EUR VAT column, to a width of at least 20.
            spreadSheetControl.ActiveWorksheet.Columns.AutoFit(0, spreadSheetControl.ActiveWorksheet.GetUsedRange().ColumnCount);
            for (int i = 0; i <= (isCorrection ? 8 : 6); i++)
            {
                if (spreadSheetControl.ActiveWorksheet.Columns[i].Width < 20)
                {
                    spreadSheetControl.ActiveWorksheet.Columns[i].Width = 20;
                }
            }
            // If the control is not loaded yet, the update stays open and the flag set earlier
            // lets the later Loaded event end it.
            if (spreadSheetControl.IsLoaded)
            {
                SpreadSheetControl_Loaded(spreadSheetControl, null);
            }
        }

        /// <summary>
        /// Writes one bold header cell with the tier's fill colour. Column and row placement are
        /// left entirely to the caller.
        /// </summary>
        private void AddHeader(string name, int rowIndex, int cellIndex, Color background)
        {
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].SetValue(name);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].Font.Bold = true;
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].FillColor = background;
        }

        /// <summary>
        /// Inserts one header row below the current row, advancing the caller's rowIndex by ref so
        /// the caller's next data row follows it. It also opens outline groups by writing the
        /// header row into the tier start indices. A header for a deeper tier repeats the shallower
        /// tiers' headers in the same row, so its columns line up with the full data row AddRow
        /// writes.
        /// </summary>
        private void AddHeaderRow(byte section, int tier, ref int rowIndex, int cellIndex, Color background, ref int currentTier1StartIndex, ref int currentTier2StartIndex, List<string> sectionTier0Headers, List<string> sectionTier1Headers, List<string> sectionTier2Headers)
        {
            spreadSheetControl.ActiveWorksheet.Rows.Insert(++rowIndex);
            // The first two columns are merged to match the two-column country cell that AddRow
            // merges for section-20 rows.
            if (section == 20)
            {
                MergeCells(cellIndex, rowIndex, 2, SpreadsheetHorizontalAlignment.Left);
            }
            // Merges the 6 cells after the two correction columns, so the country header spans 2
            // to 7 when the offset is 0.
            if (section == 50 && tier == 0)
            {
                MergeCells(cellIndex + 2, rowIndex, 6, SpreadsheetHorizontalAlignment.Left);
            }
            // Tier-0 headers appear on every non-correction header row. In section 50 they appear
            // only on tier-0 rows, since that section's tier-1 list already holds the location
            // columns.
            if (section != 50 || (section == 50 && tier == 0))
            {
                int firstCellIndex = cellIndex;
                // The step that follows each name arranges the columns. In section 20 with offset
                // 2, the names land at 2, 4, 5, 6, 7 and 8. In section 50 they land at 0, 1, 2 and
                // then 8, because the check against 3 jumps past the merged country cells.
                foreach (string? name in sectionTier0Headers)
                {
                    AddHeader(name, rowIndex, cellIndex++, background);
                    if (section == 20 && cellIndex == firstCellIndex + 1)
                    {
                        cellIndex++;
                    }
                    else if (section == 50 && cellIndex == 3)
                    {
                        cellIndex += 5;
                    }
                }
            }
            if (section != 50 || (section == 50 && tier > 0))
            {
                if (tier >= 1)
                {
                    // The tier-1 start is set only when no group is open. A later tier-1 header
                    // under the same tier-0 record therefore extends the existing group instead of
                    // starting a new one.
                    if (tier == 1 && currentTier1StartIndex == -1)
                    {
                        currentTier1StartIndex = rowIndex;
                    }
                    foreach (string? name in sectionTier1Headers)
                    {
                        AddHeader(name, rowIndex, cellIndex++, background);
                    }
                }
                if (tier >= 2)
                {
                    if (tier == 2)
                    {
                        // A tier-2 start is replaced on every tier-2 header. This is fine because
                        // each such header comes after the previous tier-2 group was closed.
                        currentTier2StartIndex = rowIndex;
                    }
                    foreach (string? name in sectionTier2Headers)
                    {
                        AddHeader(name, rowIndex, cellIndex++, background);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a row at rowIndex and fills it left to right, advancing cellIndex so each value
        /// lands under the header AddHeaderRow produced for the same section and tier. The EUR VAT
        /// value ends at offset 6, or at column 8 in section 50.
        /// </summary>
        private void AddRow(OSSDetailedDataDTO ossDetailedData, int rowIndex, int cellIndex)
        {
            spreadSheetControl.ActiveWorksheet.Rows.Insert(rowIndex);
            if (ossDetailedData.section == 50)
            {
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.korektaRok);
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.korektaKwartal);
            }
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.krajDostawy);
            // Correction tier-0 rows have only year, quarter, country and VAT. The country cell is
            // merged over 6 columns (2 to 7), and the following increment puts VAT at column 8.
            if (ossDetailedData.section == 50 && ossDetailedData.tier == 0)
            {
                MergeCells(cellIndex - 1, rowIndex, 6, SpreadsheetHorizontalAlignment.Left);
                cellIndex += 4;
            }
            else
            {
                // krajWysylki is written without moving cellIndex, and the shared increment below
                // steps past it. In section 20 that column is instead merged into the country
                // cell.
                if (ossDetailedData.section == 30 || ossDetailedData.section == 50)
                {
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].SetValue(ossDetailedData.krajWysylki);
                }
                else
                {
                    MergeCells(cellIndex - 1, rowIndex, 2, SpreadsheetHorizontalAlignment.Left);
                }
                cellIndex++;
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.rodzajDostawy);
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.rodzajStawki);
                // The percent format multiplies by 100 when displayed, so the rate is divided by
                // 100 first to show the stored number as a percentage.
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].NumberFormat = "#0.00%";
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.stawka / 100);
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].NumberFormat = "#,#0.00";
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].SetValue(ossDetailedData.nettoEUR);
            }
            // Steps past the net amount written above, or past the last merged country column in
            // the correction tier-0 case.
            cellIndex++;
            var vatEurCell = spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++];
            vatEurCell.NumberFormat = "#,#0.00";
            vatEurCell.SetValue(ossDetailedData.vatEUR);
            // Only a value of exactly 1 attaches the rounding note to the EUR VAT cell. The note
            // explains that VAT computed from the tax base can differ from the sum of per-document
            // VAT.
            if (ossDetailedData.vatMethodDifferences != null && ossDetailedData.vatMethodDifferences == 1)
            {
                string comment = "W ustawieniach parametrów dla deklaracji wybrano metodę wyliczenia kwoty VAT: \"VAT od podstawy opodatkowania\". W wyniku zastosowanych zaokrągleń, VAT wyliczony od podstawy opodatkowania może być różny od sumy VAT z poszczególnych dokumentów.";
                // The comment is added with an empty author, and its width is set so the long text
                // stays readable.
                var comm = spreadSheetControl.ActiveWorksheet.Comments.Add(vatEurCell, string.Empty, comment);
                comm.Width = 80;
            }
            if (ossDetailedData.tier >= 1)
            {
                // The exchange rate is left blank for EUR amounts, but the cell still gets its
                // number format and the column is still consumed. waluta must be non-null on
                // tier-1 and deeper rows, since CompareTo is called on it.
                if (ossDetailedData.waluta.CompareTo("EUR") != 0)
                {
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].SetValue(ossDetailedData.kursEUR);
                }
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].NumberFormat = "#,####0.00######";
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.waluta);
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].NumberFormat = "#,#0.00";
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.nettoWAL);
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].NumberFormat = "#,#0.00";
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.vatWAL);
                if (ossDetailedData.tier >= 2)
                {
                    // A source of 1 writes B in the buffer column. Any other source writes an
                    // empty string.
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.zrodlo == 1 ? "B" : "");
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.znacznik);
                    // Shows the register period as year and month.
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].NumberFormat = "yyyy-mm";
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.okresRejestru);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.dataDokumentu);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.dataOperacji);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.numerEwidencyjny);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.numerDokumentu);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.trescDokumentu);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.JPK_V7);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.kontrahentKraj);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.kontrahentNIP);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.kontrahentNazwa);
                    spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex++].SetValue(ossDetailedData.kontrahentPozycja);
                }
            }
        }

        /// <summary>
        /// Merges cellRange cells to the right of cellIndex on one row and aligns the top-left
        /// cell. For example, MergeCells(2, r, 6, ...) spans columns 2 to 7.
        /// </summary>
        private void MergeCells(int cellIndex, int rowIndex, int cellRange, SpreadsheetHorizontalAlignment alignment)
        {
            var range = spreadSheetControl.ActiveWorksheet.Range.FromLTRB(cellIndex, rowIndex, cellIndex + cellRange - 1, rowIndex);
            spreadSheetControl.ActiveWorksheet.MergeCells(range);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].Alignment.Horizontal = alignment;
        }

        /// <summary>
        /// Writes a right-aligned description over 6 merged columns and the amount in the seventh
        /// column. The amount is the EUR VAT of the first record in the given section, or 0 when
        /// that section has no record. Any later records of the same section are not used.
        /// </summary>
        private void AddSummaryRow(IEnumerable<OSSDetailedDataDTO> data, int rowIndex, int cellIndex, int section, string description)
        {
            MergeCells(cellIndex, rowIndex, 6, SpreadsheetHorizontalAlignment.Right);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].SetValue(description);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex + 6].NumberFormat = "#,#0.00";
            if (data.Any(d => d.section == section))
            {
                var detailedData = data.Where(d => d.section == section).FirstOrDefault();
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex + 6].SetValue(detailedData.vatEUR);
            }
            else
            {
                spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex + 6].SetValue(0);
            }
        }

        /// <summary>
        /// Single-record variant used for section C.6 lines. It aligns the label left and writes
        /// that record's EUR VAT directly, with no lookup.
        /// </summary>
        private void AddSummaryRow(OSSDetailedDataDTO data, int rowIndex, int cellIndex, int section, string description)
        {
            MergeCells(cellIndex, rowIndex, 6, SpreadsheetHorizontalAlignment.Left);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex].SetValue(description);
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex + 6].NumberFormat = "#,#0.00";
            spreadSheetControl.ActiveWorksheet.Cells[rowIndex, cellIndex + 6].SetValue(data.vatEUR);
        }

        /// <summary>
        /// Tier 0 gets the darkest fill and tier 1 a lighter one. Every other value falls back to
        /// the third colour, including the 255 passed when a tier is null.
        /// </summary>
        private Color GetHeaderBackground(byte tier) => tier switch
        {
            0 => Color.Gainsboro,
            1 => Color.WhiteSmoke,
            _ => Color.SeaShell,
        };
    }
}
