/*
 * Builds the non-tax accounts reports as DevExpress XtraReport objects and exports the same data
 * to Excel, driven by a NonTaxAccountsParamsViewModel. Each public entry point first stores the
 * view model in _viewModel, because every private builder reads its filters and flags from that
 * shared field. There are three reports. The portrait balance report binds the filtered account
 * list and groups it by Kind. The two landscape record reports serialize the chosen accounts to
 * XML and load their postings through INonTaxAccountsRepository, then group them by account or by
 * period. The same filtered lists also feed ExportToExcel.
 */
using DevExpress.Xpf.Editors.Filtering;

using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.Interfaces.Services;
using System.IO;
using System.Xml.Serialization;
using System.Windows;

namespace Sage.PL.FK.Api.ViewLayer.Reports
{
    using Models = Sage.PL.FK.Api.BusinessLayer.Models;

    public class NonTaxAccountsReport : Sage.PL.FK.Api.ViewLayer.Interfaces.Reports.INonTaxAccountsReport<NonTaxAccountsParamsViewModel>
    {
        /// <summary>
        /// Shared by all builders and set by each public method before any band is built. The
        /// private methods have no parameter for it, so calling one before a public entry point has
        /// run leaves it null.
        /// </summary>
        private NonTaxAccountsParamsViewModel _viewModel;
        /// <summary>
        /// Repository that turns the XML account list into posting records. It is called only from
        /// CreateDataSourceWithRecords, so only the two record reports and the detailed Excel
        /// export touch the database through it.
        /// </summary>
        private readonly Sage.PL.FK.Api.Interfaces.Repositories.INonTaxAccountsRepository nonTaxAccountsRepository;
        /// <summary>
        /// Used when the by-periods report builds its group caption, to read the financial year
        /// name for the current YearId.
        /// </summary>
        private readonly Sage.PL.FK.Api.Interfaces.Repositories.IPeriodRepository periodRepository;
        /// <summary>
        /// Supplies shared layout values such as fonts, paddings, table locations, page widths and
        /// the margin bands. Every band builder reads it, so changing a value there affects all
        /// three reports.
        /// </summary>
        private readonly IPdfReportLayout pdfReportLayout;
        /// <summary>
        /// Replaced with a new list on each CreateDataSourceWithRecords call and returned as the
        /// data source for the record reports and the detailed export.
        /// </summary>
        private List<NonTaxAccountsRecordsDTO> AccountsRecords { get; set; }

        /// <summary>
        /// Holds the filtered account list from the last CreateDataSource call. The same instance
        /// becomes the report DataSource and is cast back to List&lt;NonTaxAccountDTO&gt; by
        /// ExportSimpleData.
        /// </summary>
        private List<NonTaxAccountDTO> Accounts { get; set; }

        // Constructor
        public NonTaxAccountsReport(INonTaxAccountsRepository nonTaxAccountsRepository, IPeriodRepository periodRepository, IPdfReportLayout pdfReportLayout)
        {
            // Only stores the injected services. No report state is created here, so one instance
            // can build several reports in sequence, and each build resets _viewModel.
            this.periodRepository = periodRepository;
            this.nonTaxAccountsRepository = nonTaxAccountsRepository;
            this.pdfReportLayout = pdfReportLayout;
        }

        // Data source
        private object CreateDataSource()
        {
            // The selection has priority over the full list: a non-empty SelectedAccounts is the
            // source, otherwise Accounts is. Inside either branch the cost flag is tested before
            // the profit flag, so when both are set only cost accounts remain. Example: 5 selected
            // accounts, 2 of them cost, CostAccountsVisible true, so Accounts receives the 2 cost
            // accounts.
            if (_viewModel.SelectedAccounts.Count > 0)
            {
                if (_viewModel.CostAccountsVisible)
                {
                    // Kind is an int on the DTO, so the enum is cast for the comparison. ToList
                    // materializes a new list, so later changes to the view model collection do
                    // not change the report rows.
                    Accounts = _viewModel.SelectedAccounts.Where(x => x.Kind == (int)AccountKind.AccountKindCost).ToList();
                }
                else if (_viewModel.ProfitAccountsVisible)
                {
                    Accounts = _viewModel.SelectedAccounts.Where(x => x.Kind == (int)AccountKind.AccountKindProfit).ToList();
                }
                else
                {
                    // With neither kind flag set, every selected account is kept. ToList still
                    // copies the collection into a fresh list, so the report never holds the view
                    // model's own collection.
                    Accounts = _viewModel.SelectedAccounts.ToList();
                }
            }
            else
            {
                // Reached when nothing is selected. The same cost-then-profit order applies to the
                // whole account list, so an empty selection means all accounts of the chosen kind.
                if (_viewModel.CostAccountsVisible)
                {
                    Accounts = _viewModel.Accounts.Where(x => x.Kind == (int)AccountKind.AccountKindCost).ToList();
                }
                else if (_viewModel.ProfitAccountsVisible)
                {
                    Accounts = _viewModel.Accounts.Where(x => x.Kind == (int)AccountKind.AccountKindProfit).ToList();
                }
                else
                {
                    Accounts = _viewModel.Accounts.ToList();
                }
            }
            // Returned as object because XtraReport.DataSource is object. The caller in
            // ExportSimpleData depends on the runtime type staying List<NonTaxAccountDTO>.
            return Accounts;
        }

        // Report
        public XtraReport CreateReport(NonTaxAccountsParamsViewModel viewModel)
        {
            // Must be assigned before CreateDataSource and the band builders below run, since all
            // of them read filters and YearId from this field.
            this._viewModel = viewModel;
            // The data source is attached before the bands are created, so the bound fields
            // (Account, FullName, Kind, DebitBalance, CreditBalance, KindDescription) resolve
            // against the filtered account list.
            var report = new XtraReport { DataSource = CreateDataSource() };

            // Portrait A4 with 10-unit margins on every side. The portrait table widths below add
            // up to 750 units, which must fit inside this area.
            report.PaperKind = System.Drawing.Printing.PaperKind.A4;
            report.Margins = new System.Drawing.Printing.Margins(10, 10, 10, 10);
            // Combines the layout's margin bands with this class's header, Kind group header,
            // detail and Kind group footer. YearId is cast to int for the top margin band.
            report.Bands.AddRange(new Band[] { pdfReportLayout.GetTopMarginBandPortrait((int)_viewModel.YearId) ,
                GetReportHeaderBand(), GetGroupHeaderBand(), GetDetailReportBand(),
                       GetGroupFooterBand(), pdfReportLayout.GetBottomMarginBandPortrait() });

            return report;
        }

        /// <summary>
        /// Builds the one-line parameter summary shown under the report title and used as the Excel
        /// sheet description. Example: 3 selected accounts, Period "03", Accumulated on, others off
        /// gives "Konta niepodatkowe:  zaznaczone konta (3), okres 03 narastająco".
        /// </summary>
        private string GetParametersDescription()
        {
            string result = "Konta niepodatkowe: ";
            // Same precedence as CreateDataSource: a non-empty selection is described by its
            // count, and the kind flags are mentioned only when nothing is selected. Cost is
            // checked before profit.
            if (_viewModel.SelectedAccounts.Count > 0)
            {
                result += " " + "zaznaczone konta" + " (" + _viewModel.SelectedAccounts.Count.ToString() + ")";
            }
            else if (_viewModel.CostAccountsVisible)
            {
                result += " " + "konta kosztowe";
            }
            else if (_viewModel.ProfitAccountsVisible)
            {
                result += " " + "konta przychodowe";
            }
            else
            {
                result += " " + "wszystkie konta";
            }

            // Period is concatenated as-is, so whatever text the view model holds for the period
            // appears directly in the header.
            result += ", " + "okres" + " " + _viewModel.Period;

            // The three optional flags are appended independently in a fixed order (accumulated,
            // buffer, financial result), so any combination of them can appear together.
            if (_viewModel.Accumulated)
            {
                result += " " + "narastająco";
            }
            if (_viewModel.IncludeBuffer)
            {
                result += ", " + "z uwzględnieniem bufora" + " ";
            }
            if (_viewModel.IncludeFinancialResults)
            {
                result += ", " + "z doliczeniem kwot wyksięgowanych na konto" + " " + "\"Wynik Finansowy\"";
            }

            return result;
        }

        private ReportHeaderBand GetReportHeaderBand()
        {
            // Report header band printed once at the top of the first page. It holds a two-row
            // table: the centred title and the parameter description.
            ReportHeaderBand headerBand = new ReportHeaderBand();

            // Create a report title label.
            XRTable headerTable = new XRTable();
            // BeginInit and EndInit bracket the table's setup so that rows and cells are added as
            // one batch before the table lays itself out.
            headerTable.BeginInit();
            headerTable.LocationF = pdfReportLayout.TableHeaderLocationF;
            XRTableRow headerRow = new XRTableRow();
            // The title spans the full portrait width from the layout, with only a bottom border,
            // so it reads as an underlined heading above the parameter line.
            XRTableCell title = new XRTableCell()
            {
                Text = "Konta niepodatkowe",
                WidthF = pdfReportLayout.WidthFPortrait,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Borders = DevExpress.XtraPrinting.BorderSide.Bottom,
                Padding = pdfReportLayout.TitlePadding
            };

            headerRow.Cells.Add(title);
            headerTable.Rows.Add(headerRow);

            XRTableRow subHeaderTableRow = new XRTableRow();

            // The description is computed now from the current _viewModel, so the header text is
            // fixed when the report is built rather than per row.
            XRTableCell subheader = new XRTableCell()
            {
                Text = GetParametersDescription(),
                WidthF = pdfReportLayout.WidthFPortrait,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleJustify,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.TitlePadding
            };
            subHeaderTableRow.Cells.Add(subheader);
            headerTable.Rows.Add(subHeaderTableRow);

            // AdjustSize recomputes the table height from its rows before EndInit. Without it, the
            // band might not reflect the height the two rows actually need.
            headerTable.AdjustSize();
            headerTable.EndInit();
            headerBand.Controls.Add(headerTable);
            return headerBand;
        }

        private GroupHeaderBand GetGroupHeaderBand()
        {
            // Grouping by Kind splits the account rows into separate cost and profit sections,
            // each with its own caption, column headers and footer totals.
            GroupHeaderBand headerBand = new GroupHeaderBand();

            // A GroupField with no sort order given. The group only breaks when Kind changes
            // between consecutive rows, so rows of one kind stay together only if the data arrives
            // in that order.
            headerBand.GroupFields.Add(new GroupField("Kind"));

            XRTable headerTable = GetHeaderTable();

            headerBand.Controls.Add(headerTable);
            // The band takes the table's adjusted height, so the band is sized to the caption row
            // plus the column header row with no extra gap.
            headerBand.HeightF = headerTable.HeightF;

            //complete header
            headerBand.RepeatEveryPage = true;
            // RepeatEveryPage reprints the kind caption and column headers at the top of each page
            // while a group continues onto it.
            return headerBand;
        }

        private XRTable GetHeaderTable()
        {
            // Two rows: a bold caption bound to KindDescription, then the column titles. The
            // column widths 100+450+100+100 = 750 match the caption width and the detail and
            // footer tables, so the borders line up.
            XRTable groupHeaderTable = new XRTable();
            groupHeaderTable.BeginInit();
            groupHeaderTable.LocationF = pdfReportLayout.TableLocationF;

            XRTableRow groupHeaderRow = new XRTableRow();
            // An expression binding evaluated in BeforePrint, so the caption shows the
            // KindDescription of the current group's row rather than static text.
            XRTableCell groupHeader = new XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[KindDescription]") },
                WidthF = 750,
                Borders = DevExpress.XtraPrinting.BorderSide.None,
                Font = pdfReportLayout.FontBold
            };

            groupHeaderRow.Cells.Add(groupHeader);
            groupHeaderTable.Rows.Add(groupHeaderRow);

            XRTableRow headerRow = new XRTableRow();
            // Column header cells have all borders. Their widths must stay equal to the detail
            // cells below, or the vertical lines will not align.
            XRTableCell accountColumn = new XRTableCell()
            {
                Text = "Konto",
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.All,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,

            };
            headerRow.Cells.Add(accountColumn);

            XRTableCell fullNameColumn = new XRTableCell()
            {
                Text = "Skrót konta",
                WidthF = 450,
                Borders = DevExpress.XtraPrinting.BorderSide.All,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding,

            };
            headerRow.Cells.Add(fullNameColumn);

            // The balance headers are centred and use no layout padding, unlike the text columns.
            XRTableCell debitBalanceColumn = new XRTableCell()
            {
                Text = "Saldo Wn",
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.All,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular
            };
            headerRow.Cells.Add(debitBalanceColumn);

            XRTableCell creditBalanceColumn = new XRTableCell()
            {
                Text = "Saldo Ma",
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.All,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular
            };
            headerRow.Cells.Add(creditBalanceColumn);


            groupHeaderTable.Rows.Add(headerRow);
            groupHeaderTable.AdjustSize();
            groupHeaderTable.EndInit();
            return groupHeaderTable;
        }

        private DetailBand GetDetailReportBand()
        {
            // Detail band: one table row per account in the filtered list, with its number, name
            // and both balances.
            DetailBand detailReportBand = new DetailBand();

            XRTable reportTable = new XRTable();
            reportTable.BeginInit();
            reportTable.LocationF = pdfReportLayout.TableLocationF;
            // Left, right and bottom borders only. The header row above supplies the top line, so
            // stacked rows form one continuous grid.
            reportTable.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;

            XRTableRow detailReportRow = new XRTableRow();

            // Bracketed field names in Text are filled with the current row's value when printed,
            // so this cell shows the Account field.
            XRTableCell accountColumn = new XRTableCell()
            {
                Text = "[Account]",
                WidthF = 100,

                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            detailReportRow.Cells.Add(accountColumn);

            XRTableCell fullNameColumn = new XRTableCell()
            {
                Text = "[FullName]",
                WidthF = 450,

                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            detailReportRow.Cells.Add(fullNameColumn);

            // Balances use expression bindings with the format "{0:N2}", which prints two decimals
            // with the current culture's digit grouping. For example, 1234.5 prints as 1,234.50
            // under a culture that uses commas for grouping.
            XRTableCell debitBalanceColumn = new XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[DebitBalance]") },
                WidthF = 100,
                Font = pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding
            };
            detailReportRow.Cells.Add(debitBalanceColumn);

            XRTableCell creditBalanceColumn = new XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[CreditBalance]") },
                WidthF = 100,
                Font = pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding
            };
            detailReportRow.Cells.Add(creditBalanceColumn);

            reportTable.Rows.Add(detailReportRow);
            reportTable.AdjustSize();
            reportTable.EndInit();
            detailReportBand.Controls.Add(reportTable);

            // The band is made exactly as tall as its single-row table, so consecutive accounts
            // print without gaps.
            detailReportBand.HeightF = reportTable.HeightF;
            
            return detailReportBand;
        }

        private GroupFooterBand GetGroupFooterBand()
        {
            // Group footer closing each Kind group with a "Suma" row and a "Saldo" row.
            GroupFooterBand footerBand = new GroupFooterBand();

            XRTable footerTable = GetGroupFooterTable();
            footerBand.Controls.Add(footerTable);
            footerBand.HeightF = footerTable.HeightF;

            // KeepTogether keeps both total rows on the same page instead of splitting them across
            // a page break.
            footerBand.KeepTogether = true;

            return footerBand;
        }

        private XRTable GetGroupFooterTable()
        {
            // The footer keeps the four-column geometry: a 550-wide label cell (100+450 of the
            // account and name columns) followed by two 100-wide amount cells under Saldo Wn and
            // Saldo Ma.
            XRTable reportFooterTable = new XRTable();
            reportFooterTable.BeginInit();
            reportFooterTable.LocationF = pdfReportLayout.TableLocationF;

            XRTableRow footerRow = new XRTableRow();


            XRTableCell footerDebitColumn = new XRTableCell()
            {
                Text = "Suma",
                WidthF = 550,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            footerRow.Cells.Add(footerDebitColumn);

            // Aggregates over the whole data source, keeping rows whose Kind equals the current
            // row's Kind ([^.Kind] refers to the outer row). Example: cost rows with debit 100 and
            // 50 give 150.00 in this cell.
            XRTableCell footerDebitBalanceColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","  [][[Kind] == [^.Kind]].Sum([DebitBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding
            };
            footerRow.Cells.Add(footerDebitBalanceColumn);

            // Same filtered sum over CreditBalance, so the two cells give each kind's total debit
            // and total credit side by side.
            XRTableCell footerCreditBalanceColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","[][[Kind] == [^.Kind]].Sum([CreditBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding
            };
            footerRow.Cells.Add(footerCreditBalanceColumn);

            reportFooterTable.Rows.Add(footerRow);

            XRTableRow totalRow = new XRTableRow();


            // Second footer row: the net balance of the group, shown on the side that is larger.
            XRTableCell footerTotalColumn = new XRTableCell()
            {
                Text = "Saldo",
                WidthF = 550,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                Padding = pdfReportLayout.Padding
            };
            totalRow.Cells.Add(footerTotalColumn);

            // With Running set to Group the summary restarts at each Kind instead of accumulating
            // across groups. The sumSum values below follow that range.
            XRSummary debitBalanceTotal = new XRSummary() { Running = SummaryRunning.Group };

            // Shows the debit excess or zero. Example: group debits 150, credits 100, so 150 > 100
            // and the cell shows 50.00, while the credit cell shows 0.00. With equal totals, both
            // cells show 0.00.
            XRTableCell totalDebitBalanceColumn = new XRTableCell()
            {
                ExpressionBindings =
                    {
                        new ExpressionBinding("BeforePrint","Text"," Iif(sumSum([DebitBalance])>sumSum([CreditBalance]),sumSum([DebitBalance])-sumSum([CreditBalance]),0)")
                    },
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = debitBalanceTotal
            };
            totalRow.Cells.Add(totalDebitBalanceColumn);
            // A separate summary object for the credit cell. Each cell gets its own XRSummary, so
            // the two sumSum calculations are kept apart.
            XRSummary creditBalanceTotal = new XRSummary() { Running = SummaryRunning.Group };

            // Mirror of the debit cell: prints credits minus debits when credits are larger,
            // otherwise 0. Example: debits 40, credits 90 gives 50.00 here.
            XRTableCell totalCreditBalanceColumn = new XRTableCell()
            {
                ExpressionBindings =
                    {
                        new ExpressionBinding("BeforePrint","Text","Iif(sumSum([CreditBalance])>sumSum([DebitBalance]),sumSum([CreditBalance])-sumSum([DebitBalance]),0)")
                    },
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:N2}",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2),
                Summary = creditBalanceTotal
            };
            totalRow.Cells.Add(totalCreditBalanceColumn);

            reportFooterTable.Rows.Add(totalRow);

            reportFooterTable.AdjustSize();
            reportFooterTable.EndInit();

            return reportFooterTable;
        }

        private ReportFooterBand GetReportFooterBand()
        {
            ReportFooterBand footerBand = new ReportFooterBand();

            XRTable reportFooterTable = new XRTable();
            reportFooterTable.BeginInit();
            reportFooterTable.LocationF = pdfReportLayout.TableLocationF;

            XRTableRow footerDebit = new XRTableRow();


            XRTableCell footerDebitColumn = new XRTableCell()
            {
                Text = "",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Borders = DevExpress.XtraPrinting.BorderSide.None,
                Font = pdfReportLayout.FontRegular

            };
            footerDebit.Cells.Add(footerDebitColumn);

            XRTableCell footerSumColumn = new XRTableCell()
            {
                Text = "Suma",
                WidthF = 450,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding

            };
            footerDebit.Cells.Add(footerSumColumn);

            XRTableCell footerDebitBalanceColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","[][[Kind] == [^.Kind]].Sum([DebitBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding

            };
            footerDebit.Cells.Add(footerDebitBalanceColumn);

            XRTableCell footerCreditBalanceColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","[][[Kind] == [^.Kind]].Sum([CreditBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:N2}",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2)

            };
            footerDebit.Cells.Add(footerCreditBalanceColumn);

            reportFooterTable.Rows.Add(footerDebit);

            reportFooterTable.AdjustSize();
            reportFooterTable.EndInit();

            return footerBand;
        }

        private object CreateDataSourceWithRecords()
        {
            // A new list on each call, so records from an earlier report or export never carry
            // into the next one.
            AccountsRecords = new List<NonTaxAccountsRecordsDTO>();
            // The XmlSerializer writes into this StringBuilder through the StringWriter. Its text
            // becomes the account filter argument sent to the repository.
            StringBuilder sb = new StringBuilder();
            TextWriter writer = new StringWriter(sb);
            // The settings object carries only Account and Kind for each chosen account. This is
            // what the repository receives as its account list.
            NonTaxAccountsSettings nonTaxAccountsSettings = new NonTaxAccountsSettings();
            nonTaxAccountsSettings.Accounts = new List<NonTaxAccountDTO>();

            // The serializer is built from the runtime type of the settings object, so the XML
            // element names follow NonTaxAccountsSettings and its Accounts list.
            XmlSerializer serializer = new XmlSerializer(nonTaxAccountsSettings.GetType());

            // Same selection, cost and profit precedence as CreateDataSource, so the record
            // reports cover the same accounts as the balance report for the same view model.
            if (_viewModel.SelectedAccounts.Count > 0)
            {
                if (_viewModel.CostAccountsVisible)
                {
                    // Each matching account is copied into a new NonTaxAccountDTO holding just
                    // Account and Kind. Other fields of the view model's DTO are not serialized.
                    _viewModel.SelectedAccounts.Where(x => x.Kind == (int)AccountKind.AccountKindCost).ToList()
                        .ForEach(x => nonTaxAccountsSettings.Accounts.Add(new NonTaxAccountDTO
                        { Account = x.Account, Kind = x.Kind }));

                }
                else if (_viewModel.ProfitAccountsVisible)
                {
                    _viewModel.SelectedAccounts.Where(x => x.Kind == (int)AccountKind.AccountKindProfit).ToList()
                         .ForEach(x => nonTaxAccountsSettings.Accounts.Add(new NonTaxAccountDTO
                         { Account = x.Account, Kind = x.Kind }));
                }
                else
                {
                    // With no kind flag, every selected account is copied. ToList makes the
                    // ForEach run over a snapshot of the collection.
                    _viewModel.SelectedAccounts.ToList()
                        .ForEach(x => nonTaxAccountsSettings.Accounts.Add(new NonTaxAccountDTO
                        { Account = x.Account, Kind = x.Kind }));
                }

            }
            else
            {
                // No selection: the filter applies to the view model's full account list instead.
                if (_viewModel.CostAccountsVisible)
                {
                    _viewModel.Accounts.Where(x => x.Kind == (int)AccountKind.AccountKindCost).ToList()
                       .ForEach(x => nonTaxAccountsSettings.Accounts.Add(new NonTaxAccountDTO
                       { Account = x.Account, Kind = x.Kind }));
                }
                else if (_viewModel.ProfitAccountsVisible)
                {
                    _viewModel.Accounts.Where(x => x.Kind == (int)AccountKind.AccountKindProfit).ToList()
                       .ForEach(x => nonTaxAccountsSettings.Accounts.Add(new NonTaxAccountDTO
                       { Account = x.Account, Kind = x.Kind }));
                }
                else
                {
                    _viewModel.Accounts.ToList()
                        .ForEach(x => nonTaxAccountsSettings.Accounts.Add(new NonTaxAccountDTO
                        { Account = x.Account, Kind = x.Kind }));
                }
            }

            // Serializes the account list to XML text in sb. This must happen after the list is
            // filled, because sb.ToString() below reads the finished document.
            serializer.Serialize(writer, nonTaxAccountsSettings);


            // Passes the XML plus year, buffer flag, financial result flag, accumulated flag and
            // period date to the repository. Each returned record is appended to AccountsRecords.
            nonTaxAccountsRepository.ReadAccountsWithRecords(sb.ToString(), _viewModel.YearId, _viewModel.IncludeBuffer, _viewModel.IncludeFinancialResults, _viewModel.Accumulated, _viewModel.PeriodDate)
                .ToList().ForEach(x => AccountsRecords.Add(x));
            // Returned as object for DataSource. ExportDetailedData casts it back to
            // List<NonTaxAccountsRecordsDTO>.
            return AccountsRecords;
        }

        // Report with records by Accounts
        public XtraReport CreateReportWithRecordsByAccounts(NonTaxAccountsParamsViewModel viewModel)
        {
            // Sets the shared view model before CreateDataSourceWithRecords and the band builders
            // read it.
            this._viewModel = viewModel;
            NonTaxAccountsSettings nonTaxAccountsSettings = new NonTaxAccountsSettings();
            nonTaxAccountsSettings.Accounts = new List<NonTaxAccountDTO>();

            // The records list becomes the data source, so bound fields such as Synt, Poz1–Poz5,
            // PeriodNumber, DocumentDate and DocumentId come from NonTaxAccountsRecordsDTO.
            var report = new XtraReport { DataSource = CreateDataSourceWithRecords() };

            report.PaperKind = System.Drawing.Printing.PaperKind.A4;
            // Landscape A4 with 20-unit margins. The landscape tables are 1090 units wide (for
            // example 890 + 100 + 100 in the footers) to fit this orientation.
            report.Landscape = true;
            report.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            // Report-wide default font. Cells that set Font from pdfReportLayout override it.
            report.Font = new System.Drawing.Font("Calibri", 8);

            // The group levels nest as Kind (level 3) outside account (level 2) outside period
            // (level 1) outside the detail rows. The period footer (level 1) and the account
            // footer (level 2) close the inner groups, and the report footer adds totals per kind.
            report.Bands.AddRange(new Band[] {
                pdfReportLayout.GetTopMarginBandLandscape((int)_viewModel.YearId),
                pdfReportLayout.GetBottomMarginBandLandscape(),
                GetReportHeaderBandWithRecordsByAccounts(),
                GetGroupHeaderBandWithRecords1ByAccounts(),
                GetGroupHeaderBandWithRecords2ByAccounts(),
                GetGroupHeaderBandWithRecords3ByAccounts(),
                GetDetailReportBandWithRecordsByAccounts(),
                GetGroupFooterBandWithRecords1ByAccounts(),
                GetGroupFooterBandWithRecords2ByAccounts(),
                GetReportFooterBandWithRecords() });

            return report;
        }

        private ReportHeaderBand GetReportHeaderBandWithRecordsByAccounts()
        {
            // Title and parameter description for the by-accounts report, sized to the landscape
            // width.
            ReportHeaderBand headerBand = new ReportHeaderBand();

            // Create a report title label.
            XRTable headerTable = new XRTable();
            headerTable.BeginInit();
            headerTable.LocationF = pdfReportLayout.TableHeaderLocationF;
            XRTableRow headerRow = new XRTableRow();
            XRTableCell title = new XRTableCell()
            {
                Text = "Zapisy kont niepodatkowych wg kont",
                WidthF = pdfReportLayout.WidthFLandscape,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Borders = DevExpress.XtraPrinting.BorderSide.Bottom,
                Padding = pdfReportLayout.TitlePadding
            };

            headerRow.Cells.Add(title);
            headerTable.Rows.Add(headerRow);

            // The same text-building steps as GetParametersDescription, repeated here. A change to
            // the description wording has to be made in both places to keep the reports
            // consistent.
            string result = "Konta niepodatkowe: ";
            if (_viewModel.SelectedAccounts.Count > 0)
            {
                result += " " + "zaznaczone konta" + " (" + _viewModel.SelectedAccounts.Count.ToString() + ")";
            }
            else if (_viewModel.CostAccountsVisible)
            {
                result += " " + "konta kosztowe";
            }
            else if (_viewModel.ProfitAccountsVisible)
            {
                result += " " + "konta przychodowe";
            }
            else
            {
                result += " " + "wszystkie konta";
            }

            result += ", " + "okres" + " " + _viewModel.Period;

            if (_viewModel.Accumulated)
            {
                result += " " + "narastająco";
            }
            if (_viewModel.IncludeBuffer)
            {
                result += ", " + "z uwzględnieniem bufora" + " ";
            }
            if (_viewModel.IncludeFinancialResults)
            {
                result += ", " + "z doliczeniem kwot wyksięgowanych na konto" + " " + "\"Wynik Finansowy\"";
            }

            XRTableRow subHeaderTableRow = new XRTableRow();

            // A left padding of 20 indents the description under the centred title.
            XRTableCell subheader = new XRTableCell()
            {
                Text = result,
                WidthF = pdfReportLayout.WidthFLandscape,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleJustify,
                Font = pdfReportLayout.FontRegular,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(20, 0, 0, 0)
            };
            subHeaderTableRow.Cells.Add(subheader);
            headerTable.Rows.Add(subHeaderTableRow);

            headerTable.AdjustSize();
            headerTable.EndInit();
            headerBand.Controls.Add(headerTable);
            // The band height follows the adjusted table, so the group headers start directly
            // below the two header rows.
            headerBand.HeightF = headerTable.HeightF;
            return headerBand;
        }

        private GroupHeaderBand GetGroupHeaderBandWithRecords3ByAccounts()
        {
            // Outermost group of the by-accounts report: one section per Kind value of the
            // records.
            GroupHeaderBand groupHeaderBand = new GroupHeaderBand();

            groupHeaderBand.GroupFields.Add(new GroupField("Kind"));
            // WithFirstDetail keeps this header on the same page as the first detail row of its
            // group, so a header is not left alone at the bottom of a page.
            groupHeaderBand.GroupUnion = DevExpress.XtraReports.UI.GroupUnion.WithFirstDetail;
            groupHeaderBand.HeightF = 27;
            // Level 3 is the highest level set here, which makes Kind the outer group around
            // account and period.
            groupHeaderBand.Level = 3;

            XRTable groupHeaderTable = GetHeaderTableWithRecords3ByAccounts();

            groupHeaderBand.Controls.Add(groupHeaderTable);
            // The height set to 27 above is replaced here by the table's adjusted height.
            groupHeaderBand.HeightF = groupHeaderTable.HeightF;

            //complete header
            groupHeaderBand.RepeatEveryPage = true;
            return groupHeaderBand;
        }

        private XRTable GetHeaderTableWithRecords3ByAccounts()
        {
            XRTable groupHeaderTable = new XRTable();
            groupHeaderTable.BeginInit();
            // Fixed at x = 22, matching the period and account footer tables, which use the same
            // offset.
            groupHeaderTable.LocationF = new DevExpress.Utils.PointFloat(22, 0);

            XRTableRow groupHeaderRow = new XRTableRow();
            // Prints the Kind text of the current group through the bracketed field. The 1088
            // width matches the account caption row (100 + 988).
            XRTableCell groupHeader = new XRTableCell()
            {
                Text = "[Kind]",
                WidthF = 1088,
                Borders = DevExpress.XtraPrinting.BorderSide.None,
                Font = pdfReportLayout.FontRegular
            };

            groupHeaderRow.Cells.Add(groupHeader);
            groupHeaderTable.Rows.Add(groupHeaderRow);

            groupHeaderTable.AdjustSize();
            groupHeaderTable.EndInit();

            return groupHeaderTable;
        }

        private GroupHeaderBand GetGroupHeaderBandWithRecords2ByAccounts()
        {
            GroupHeaderBand groupHeaderBand = new GroupHeaderBand();

            // The group key is the seven fields together, all ascending. A new account group
            // starts when any of them changes, and sorting on Synt and Poz1–Poz5 before Account
            // orders the accounts by those fields first.
            groupHeaderBand.GroupFields.AddRange(new GroupField[]
            {
                new GroupField("Synt", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz1", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz2", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz3", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz4", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz5", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Account", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending)
            });
            // Keeps the account caption and column titles with the account's first posting.
            groupHeaderBand.GroupUnion = DevExpress.XtraReports.UI.GroupUnion.WithFirstDetail;
            groupHeaderBand.HeightF = 27;
            // Level 2 places the account group inside Kind (level 3) and outside period (level 1).
            groupHeaderBand.Level = 2;
            
            //complete header
            groupHeaderBand.RepeatEveryPage = true;

            XRTable groupHeaderTable = GetHeaderTableWithRecords2ByAccounts();

            groupHeaderBand.Controls.Add(groupHeaderTable);
            // The table height replaces the 27 set above, so the band fits both header rows.
            groupHeaderBand.HeightF = groupHeaderTable.HeightF;

            return groupHeaderBand;
        }

        private XRTable GetHeaderTableWithRecords2ByAccounts()
        {
            XRTable groupHeaderTable = new XRTable();
            groupHeaderTable.BeginInit();
            groupHeaderTable.LocationF = pdfReportLayout.TableLocationF;
            // Thin left, right and top borders frame the account caption and column titles as the
            // top of the posting grid.
            groupHeaderTable.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Top;
            groupHeaderTable.BorderWidth = 0.5f;

            XRTableRow groupHeaderRow = new XRTableRow();
            // A hidden cell of zero width with zero padding. The detail row starts with a matching
            // hidden cell (DocumentId), so both rows begin with the same empty slot.
            XRTableCell groupHeader1col = new XRTableCell()
            {
                WidthF = 0,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0),
                Visible = false
            };

            groupHeaderRow.Cells.Add(groupHeader1col);


            // Bold account number and full name from the first record of the group, printed once
            // per account.
            XRTableCell accountColumn = new XRTableCell()
            {
                Text = "[Account]",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            groupHeaderRow.Cells.Add(accountColumn);

            // 988 wide so that 100 + 988 = 1088 covers the row beneath it.
            XRTableCell fullNameColumn = new XRTableCell()
            {
                Text = "[FullName]",
                WidthF = 988,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            groupHeaderRow.Cells.Add(fullNameColumn);

            groupHeaderTable.Rows.Add(groupHeaderRow);

            // Column titles. Widths 40 + 100 + 100 + 200 + 450 + 100 + 100 = 1090 match the detail
            // cells one to one.
            XRTableRow headerRow = new XRTableRow();
            XRTableCell groupHeader2col = new XRTableCell()
            {
                WidthF = 0,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0),
                Visible = false
            };

            headerRow.Cells.Add(groupHeader2col);

            // 40 wide to hold the period's Roman number from the detail row.
            XRTableCell periodColumn = new XRTableCell()
            {
                Text = "Okres",
                WidthF = 40,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(periodColumn);

            XRTableCell documentDateColumn = new XRTableCell()
            {
                Text = "Data dokumentu",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(documentDateColumn);

            XRTableCell operationDateColumn = new XRTableCell()
            {
                Text = "Data operacji",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(operationDateColumn);

            DevExpress.XtraReports.UI.XRTableCell evidenceNumberColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Numer dokumentu",
                WidthF = 200,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(evidenceNumberColumn);

            DevExpress.XtraReports.UI.XRTableCell descriptionColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Opis",
                WidthF = 450,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(descriptionColumn);

            // Debit and credit titles sit above the two 100-wide amount columns, which the
            // footers' 890-wide label cells also leave free.
            DevExpress.XtraReports.UI.XRTableCell debitColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Wn",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(debitColumn);

            DevExpress.XtraReports.UI.XRTableCell creditColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Ma",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            headerRow.Cells.Add(creditColumn);

            groupHeaderTable.Rows.Add(headerRow);
            groupHeaderTable.AdjustSize();
            groupHeaderTable.EndInit();

            return groupHeaderTable;
        }

        private GroupHeaderBand GetGroupHeaderBandWithRecords1ByAccounts()
        {
            // Innermost group, by PeriodNumber. It adds no controls. It exists so that the level-1
            // footer with period sums fires each time the period changes within an account.
            GroupHeaderBand groupHeaderBand = new GroupHeaderBand();

            groupHeaderBand.GroupFields.AddRange(new GroupField[]
            {
                new GroupField("PeriodNumber")
            });
            // Kept with its first detail row, like the other group headers.
            groupHeaderBand.GroupUnion = DevExpress.XtraReports.UI.GroupUnion.WithFirstDetail;
            groupHeaderBand.HeightF = 27;
            // Level 1 puts the period group directly above the detail rows, inside the account
            // group.
            groupHeaderBand.Level = 1;

            //complete header
            groupHeaderBand.RepeatEveryPage = true;

            return groupHeaderBand;
        }

        private DetailBand GetDetailReportBandWithRecordsByAccounts()
        {
            DetailBand detailReportBand = new DetailBand();

            // Orders the postings inside the innermost group by Synt, Poz1–Poz5, then
            // DocumentDate, then DocumentId, all ascending. DocumentId breaks ties between
            // postings on the same date.
            detailReportBand.SortFields.AddRange(new GroupField[]
            {
                new GroupField("Synt", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz1", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz2", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz3", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz4", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz5", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("DocumentDate", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("DocumentId", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending)
            });

            XRTable reportTable = new XRTable();
            reportTable.BeginInit();
            reportTable.LocationF = pdfReportLayout.TableLocationF;
            // Left, right and top borders at 0.5, so each row draws the line above itself and the
            // following band closes the grid.
            reportTable.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Top;
            reportTable.BorderWidth = 0.5f;

            XRTableRow detailReportRow = new XRTableRow();

            // A hidden, zero-width cell bound to DocumentId. It prints nothing but lines up with
            // the hidden first cell of the account header rows.
            DevExpress.XtraReports.UI.XRTableCell documentIdVisible = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[DocumentId]") },
                WidthF = 0,
                Borders = DevExpress.XtraPrinting.BorderSide.None,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0),
                Visible = false
            };
            detailReportRow.Cells.Add(documentIdVisible);

            //PeriodNumber
            DevExpress.XtraReports.UI.XRTableCell periodNumber = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[PeriodRomanNumber]") },
                WidthF = 40,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            detailReportRow.Cells.Add(periodNumber);

            // The date format prints a four-digit year, two-digit month and two-digit day joined
            // by hyphens, whatever the culture's own date pattern is.
            DevExpress.XtraReports.UI.XRTableCell documentDateColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[DocumentDate]") },
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:yyyy-MM-dd}",
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(documentDateColumn);

            DevExpress.XtraReports.UI.XRTableCell operationDateColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[OperationDate]") },
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:yyyy-MM-dd}",
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(operationDateColumn);

            // Bound to DocumentName although the column title is "Numer dokumentu". The 200 width
            // matches that title cell.
            DevExpress.XtraReports.UI.XRTableCell evidenceNumberColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[DocumentName]") },
                WidthF = 200,

                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(evidenceNumberColumn);

            DevExpress.XtraReports.UI.XRTableCell descriptionColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[Description]") },
                WidthF = 450,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(descriptionColumn);

            // Top-right alignment keeps the amounts level with the first line of a description
            // that wraps onto several lines.
            DevExpress.XtraReports.UI.XRTableCell debitColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[DebitBalance]") },
                WidthF = 100,
                Font = pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight,
                TextFormatString = "{0:N2}",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2)
            };

            detailReportRow.Cells.Add(debitColumn);

            DevExpress.XtraReports.UI.XRTableCell creditColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[CreditBalance]") },
                WidthF = 100,
                Font = pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight,
                TextFormatString = "{0:N2}",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2)
            };
            detailReportRow.Cells.Add(creditColumn);

            reportTable.Rows.Add(detailReportRow);
            reportTable.AdjustSize();
            reportTable.EndInit();
            detailReportBand.Controls.Add(reportTable);

            // The band is as tall as the one-row table. Wrapped text can make a printed row taller
            // than this.
            detailReportBand.HeightF = reportTable.HeightF;
            return detailReportBand;
        }

        private GroupFooterBand GetGroupFooterBandWithRecords1ByAccounts()
        {
            // Footer of the period group (level 1). It prints the period's debit and credit sums,
            // then the running totals for the account.
            GroupFooterBand footerBand = new GroupFooterBand();

            XRTable footerTable = GetGroupFooterTableWithRecords1ByAccounts();
            footerBand.Controls.Add(footerTable);
            footerBand.HeightF = footerTable.HeightF;
            footerBand.Level = 1;

            // No forced page break, so footers of several periods can share a page.
            footerBand.PageBreak = DevExpress.XtraReports.UI.PageBreak.None;

            // Keeps the two total rows of one period together on the same page.
            footerBand.KeepTogether = true;


            return footerBand;
        }

        private XRTable GetGroupFooterTableWithRecords1ByAccounts()
        {
            XRTable reportFooterTable = new XRTable();
            reportFooterTable.BeginInit();
            reportFooterTable.LocationF = new DevExpress.Utils.PointFloat(22, 0);

            XRTableRow footerRow = new XRTableRow();

            // 890 = 40 + 100 + 100 + 200 + 450, the width of every column before Wn and Ma, so the
            // sums line up under the amount columns. [PeriodRomanNumber] is filled from the
            // current row.
            XRTableCell footerCol = new XRTableCell()
            {
                Text = "Suma za okres [PeriodRomanNumber]",
                WidthF = 890,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2)
            };
            footerRow.Cells.Add(footerCol);
            // The summary range for sumSum is set by Running. Report ties it to the whole report
            // rather than to one group.
            XRSummary debitBalanceTotal = new XRSummary() { Running = SummaryRunning.Report };

            // sumSum sums DebitBalance over the range that the summary attached to this cell
            // defines.
            XRTableCell footerDebitColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","sumSum([DebitBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2),
                Summary = debitBalanceTotal
            };
            footerRow.Cells.Add(footerDebitColumn);


            XRSummary creditBalanceTotal = new XRSummary() { Running = SummaryRunning.Report };


            XRTableCell footerCreditColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","sumSum([CreditBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = creditBalanceTotal
            };
            footerRow.Cells.Add(footerCreditColumn);

            reportFooterTable.Rows.Add(footerRow);

            XRTableRow footerRow2 = new XRTableRow();

            // Second row: running totals of the account up to and including this period.
            XRTableCell footerCol2 = new XRTableCell()
            {
                Text = "Suma narastająco",
                WidthF = 890,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2)
            };
            footerRow2.Cells.Add(footerCol2);
            XRSummary accumulatedDebitTotal = new XRSummary();
            debitBalanceTotal.Running = SummaryRunning.Report;

            // Filters all records for the same Kind and Account with PeriodNumber up to the
            // current one. Example: an account with debits 10, 20, 30 in periods 1, 2, 3 shows
            // 30.00 in the period-2 footer and 60.00 in the period-3 footer.
            XRTableCell footerDebitColumn2 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","[][[Kind] == [^.Kind]and [Account] ==  [^.Account]and [PeriodNumber] <=  [^.PeriodNumber]].Sum([DebitBalance]) ")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString= "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = accumulatedDebitTotal
            };
            footerRow2.Cells.Add(footerDebitColumn2);


            XRSummary accumulatedCreditTotal = new XRSummary();
            creditBalanceTotal.Running = SummaryRunning.Report;


            // Same cumulative filter on CreditBalance. Both cells stay aligned under the Ma and Wn
            // columns through the shared 890-wide label.
            XRTableCell footerCreditColumn2 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","[][[Kind] == [^.Kind]and [Account] ==  [^.Account]and [PeriodNumber] <=  [^.PeriodNumber]].Sum([CreditBalance]) ")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString= "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = accumulatedCreditTotal
            };
            footerRow2.Cells.Add(footerCreditColumn2);

            reportFooterTable.Rows.Add(footerRow2);
            reportFooterTable.AdjustSize();
            reportFooterTable.EndInit();

            return reportFooterTable;
        }

        private GroupFooterBand GetGroupFooterBandWithRecords2ByAccounts()
        {
            // Footer of the account group (level 2). It shows the account's net balance on the
            // larger side.
            GroupFooterBand footerBand = new GroupFooterBand();

            XRTable footerTable = GetGroupFooterTableWithRecords2ByAccounts();
            footerBand.Controls.Add(footerTable);
            // 20 units are added below the table, so a gap separates one account's block from the
            // next.
            footerBand.HeightF = footerTable.HeightF + 20;
            footerBand.Level = 2;
            return footerBand;
        }

        private XRTable GetGroupFooterTableWithRecords2ByAccounts()
        {
            XRTable reportFooterTable = new XRTable();
            reportFooterTable.BeginInit();
            reportFooterTable.LocationF = new DevExpress.Utils.PointFloat(22, 0);

            XRTableRow footerRow = new XRTableRow();

            // "Saldo" spans the same 890 units as the period footers, so the balance sits under
            // the amount columns.
            XRTableCell footerCol = new XRTableCell()
            {
                Text = "Saldo",
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                WidthF = 890,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow.Cells.Add(footerCol);
            XRSummary debitBalanceTotal = new XRSummary() { Running = SummaryRunning.Report };

            // Prints debits minus credits when debits are larger, otherwise 0. Example: debits
            // 500, credits 320 shows 180.00 here and 0.00 in the credit cell.
            XRTableCell footerDebitColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif(sumSum([DebitBalance])>sumSum([CreditBalance]),sumSum([DebitBalance])-sumSum([CreditBalance]),0)")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = debitBalanceTotal
            };
            footerRow.Cells.Add(footerDebitColumn);


            XRSummary creditBalanceTotal = new XRSummary() { Running = SummaryRunning.Report };


            // Mirror case: credits minus debits when credits are larger. With equal totals, both
            // cells show 0.00.
            XRTableCell footerCreditColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif(sumSum([CreditBalance]) > sumSum([DebitBalance]), sumSum([CreditBalance])-sumSum([DebitBalance]),0)")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2),
                Summary = creditBalanceTotal
            };
            footerRow.Cells.Add(footerCreditColumn);

            reportFooterTable.Rows.Add(footerRow);

            reportFooterTable.AdjustSize();
            reportFooterTable.EndInit();

            return reportFooterTable;
        }

        // Report with records by Periods
        public XtraReport CreateReportWithRecordsByPeriods(NonTaxAccountsParamsViewModel viewModel)
        {
            // Stores the view model for the data source and the band builders that follow.
            this._viewModel = viewModel;
            NonTaxAccountsSettings nonTaxAccountsSettings = new NonTaxAccountsSettings();
            nonTaxAccountsSettings.Accounts = new List<NonTaxAccountDTO>();

            // Loads the same records as the by-accounts report. Only the grouping and layout
            // differ.
            var report = new XtraReport { DataSource = CreateDataSourceWithRecords() };

            report.PaperKind = System.Drawing.Printing.PaperKind.A4;
            report.Landscape = true;
            report.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            report.Font = new System.Drawing.Font("Calibri", 8);

            // Two group levels: PeriodNumber at level 2 outside, Kind at level 1 inside. Only the
            // level-2 footer is added, so totals appear per period, followed by the report footer
            // with per-kind totals.
            report.Bands.AddRange(new Band[] {
                pdfReportLayout.GetTopMarginBandLandscape((int)_viewModel.YearId),
                pdfReportLayout.GetBottomMarginBandLandscape(),
                GetReportHeaderBandWithRecordsByPeriods(),
                GetGroupHeaderBandWithRecords1ByPeriods(),
                GetGroupHeaderBandWithRecords2ByPeriods(),
                GetDetailReportBandWithRecordsByPeriods(),
                GetGroupFooterBandWithRecords2ByPeriods(),
                GetReportFooterBandWithRecords() });

            return report;
        }

        private ReportHeaderBand GetReportHeaderBandWithRecordsByPeriods()
        {
            // Header for the by-periods report. It differs from the by-accounts header only in the
            // title text.
            ReportHeaderBand headerBand = new ReportHeaderBand();

            // Create a report title label.
            XRTable headerTable = new XRTable();
            headerTable.BeginInit();
            headerTable.LocationF = pdfReportLayout.TableHeaderLocationF;
            XRTableRow headerRow = new XRTableRow();
            XRTableCell title = new XRTableCell()
            {
                Text = "Zapisy kont niepodatkowych wg okresów",
                WidthF = pdfReportLayout.WidthFLandscape,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Borders = DevExpress.XtraPrinting.BorderSide.Bottom,
                Padding = pdfReportLayout.TitlePadding
            };

            headerRow.Cells.Add(title);
            headerTable.Rows.Add(headerRow);

            // Repeats the description logic of GetParametersDescription. Changes must be applied
            // in each copy.
            string result = "Konta niepodatkowe: ";
            if (_viewModel.SelectedAccounts.Count > 0)
            {
                result += " " + "zaznaczone konta" + " (" + _viewModel.SelectedAccounts.Count.ToString() + ")";
            }
            else if (_viewModel.CostAccountsVisible)
            {
                result += " " + "konta kosztowe";
            }
            else if (_viewModel.ProfitAccountsVisible)
            {
                result += " " + "konta przychodowe";
            }
            else
            {
                result += " " + "wszystkie konta";
            }

            result += ", " + "okres" + " " + _viewModel.Period;

            if (_viewModel.Accumulated)
            {
                result += " " + "narastająco";
            }
            if (_viewModel.IncludeBuffer)
            {
                result += ", " + "z uwzględnieniem bufora" + " ";
            }
            if (_viewModel.IncludeFinancialResults)
            {
                result += ", " + "z doliczeniem kwot wyksięgowanych na konto" + " " + "\"Wynik Finansowy\"";
            }

            XRTableRow subHeaderTableRow = new XRTableRow();

            XRTableCell subheader = new XRTableCell()
            {
                Text = result,
                WidthF = pdfReportLayout.WidthFLandscape,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleJustify,
                Font = pdfReportLayout.FontRegular,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(20, 0, 0, 0)
            };
            subHeaderTableRow.Cells.Add(subheader);
            headerTable.Rows.Add(subHeaderTableRow);

            headerTable.AdjustSize();
            headerTable.EndInit();
            headerBand.Controls.Add(headerTable);
            headerBand.HeightF = headerTable.HeightF;
            return headerBand;
        }

        private GroupHeaderBand GetGroupHeaderBandWithRecords1ByPeriods()
        {
            // Groups by Kind inside each period group and carries the period caption and column
            // titles for that section.
            GroupHeaderBand groupHeaderBand = new GroupHeaderBand();

            groupHeaderBand.GroupFields.Add(new GroupField("Kind"));
            groupHeaderBand.GroupUnion = DevExpress.XtraReports.UI.GroupUnion.WithFirstDetail;
            groupHeaderBand.HeightF = 27;
            // Level 1 is lower than the period group's level 2, so Kind is the inner group here,
            // the reverse of the by-accounts nesting.
            groupHeaderBand.Level = 1;

            XRTable groupHeaderTable = GetHeaderTableWithRecords1ByPeriods();

            groupHeaderBand.Controls.Add(groupHeaderTable);
            groupHeaderBand.HeightF = groupHeaderTable.HeightF;

            //complete header
            groupHeaderBand.RepeatEveryPage = true;
            // Repeats the caption and column titles on each page while the Kind section continues.
            return groupHeaderBand;
        }

        private XRTable GetHeaderTableWithRecords1ByPeriods()
        {
            XRTable groupHeaderTable = new XRTable();
            groupHeaderTable.BeginInit();
            groupHeaderTable.LocationF = pdfReportLayout.TableLocationF;
            groupHeaderTable.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Top;
            groupHeaderTable.BorderWidth = 0.5f;

            XRTableRow groupHeaderRow = new XRTableRow();
            // The year name is read once from periodRepository while the report is built and
            // concatenated into the caption. [PeriodRomanNumber] and [Kind] are left as fields
            // filled in per row.
            XRTableCell groupHeaderCol = new XRTableCell()
            {
                Text = "Okres: [PeriodRomanNumber]-" + periodRepository.ReadFinancialYear((int)_viewModel.YearId).Name + ", [Kind]",
                WidthF = pdfReportLayout.WidthFLandscape,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Top,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };

            groupHeaderRow.Cells.Add(groupHeaderCol);
            groupHeaderTable.Rows.Add(groupHeaderRow);
            groupHeaderTable.Rows.Add(groupHeaderRow);

            XRTableRow headerRow = new XRTableRow();

            // Column titles 100 + 100 + 100 + 200 + 390 = 890, then two 100-wide amount columns,
            // matching the detail row and the 890-wide footer labels.
            XRTableCell accountColumn = new XRTableCell()
            {
                Text = "Konto",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            headerRow.Cells.Add(accountColumn);

            DevExpress.XtraReports.UI.XRTableCell documentDateColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Data dokumentu",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(documentDateColumn);

            DevExpress.XtraReports.UI.XRTableCell operationDateColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Data operacji",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(operationDateColumn);

            DevExpress.XtraReports.UI.XRTableCell evidenceNumberColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Numer dokumentu",
                WidthF = 200,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(evidenceNumberColumn);

            // Opis is 390 wide here instead of 450, because this layout has a 100-wide account
            // column and no 40-wide period column.
            DevExpress.XtraReports.UI.XRTableCell descriptionColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Opis",
                WidthF = 390,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(descriptionColumn);

            DevExpress.XtraReports.UI.XRTableCell debitColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Wn",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            headerRow.Cells.Add(debitColumn);

            DevExpress.XtraReports.UI.XRTableCell creditColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "Ma",
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            headerRow.Cells.Add(creditColumn);

            groupHeaderTable.Rows.Add(headerRow);
            groupHeaderTable.AdjustSize();
            groupHeaderTable.EndInit();

            return groupHeaderTable;
        }

        private GroupHeaderBand GetGroupHeaderBandWithRecords2ByPeriods()
        {
            // Outer period group. It adds no controls: the period caption is printed by the inner
            // Kind header, and this band defines where the period footer closes.
            GroupHeaderBand groupHeaderBand = new GroupHeaderBand();

            groupHeaderBand.GroupFields.Add(new GroupField("PeriodNumber"));
            groupHeaderBand.GroupUnion = DevExpress.XtraReports.UI.GroupUnion.WithFirstDetail;
            groupHeaderBand.HeightF = 27;
            // Level 2 makes the period the outer group around Kind.
            groupHeaderBand.Level = 2;

            //complete header
            groupHeaderBand.RepeatEveryPage = true;

            return groupHeaderBand;
        }

        private DetailBand GetDetailReportBandWithRecordsByPeriods()
        {
            DetailBand detailReportBand = new DetailBand();

            // Same ordering inside the innermost group as the by-accounts detail: Synt, Poz1–Poz5,
            // document date, then DocumentId.
            detailReportBand.SortFields.AddRange(new GroupField[]
            { new GroupField("Synt", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz1", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz2", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz3", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz4", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("Poz5", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("DocumentDate", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending),
                new GroupField("DocumentId", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending)
            });

            XRTable reportTable = new XRTable();
            reportTable.BeginInit();
            reportTable.LocationF = pdfReportLayout.TableLocationF;
            reportTable.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Top;
            reportTable.BorderWidth = 0.5f;

            XRTableRow detailReportRow = new XRTableRow();

            // The account number moves into the detail row, because this layout has no per-account
            // header.
            XRTableCell accountColumn = new XRTableCell()
            {
                Text = "[Account]",
                WidthF = 100,

                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };
            detailReportRow.Cells.Add(accountColumn);

            DevExpress.XtraReports.UI.XRTableCell documentDateColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[DocumentDate]") },
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:yyyy-MM-dd}",
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(documentDateColumn);

            DevExpress.XtraReports.UI.XRTableCell operationDateColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[OperationDate]") },
                WidthF = 100,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Font = pdfReportLayout.FontRegular,
                TextFormatString = "{0:yyyy-MM-dd}",
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(operationDateColumn);

            // Uses mail-merge text for DocumentName and Description, while the date and amount
            // cells use expression bindings with format strings.
            DevExpress.XtraReports.UI.XRTableCell evidenceNumberColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "[DocumentName]",
                WidthF = 200,

                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(evidenceNumberColumn);

            DevExpress.XtraReports.UI.XRTableCell descriptionColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                Text = "[Description]",
                WidthF = 390,
                Font = pdfReportLayout.FontRegular,
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(descriptionColumn);

            DevExpress.XtraReports.UI.XRTableCell debitColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[DebitBalance]") },
                WidthF = 100,
                Font = pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding
            };

            detailReportRow.Cells.Add(debitColumn);

            DevExpress.XtraReports.UI.XRTableCell creditColumn = new DevExpress.XtraReports.UI.XRTableCell()
            {
                ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[CreditBalance]") },
                WidthF = 100,
                Font = pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding
            };
            detailReportRow.Cells.Add(creditColumn);

            reportTable.Rows.Add(detailReportRow);
            reportTable.AdjustSize();
            reportTable.EndInit();
            detailReportBand.Controls.Add(reportTable);

            detailReportBand.HeightF = reportTable.HeightF;
            return detailReportBand;
        }

        private GroupFooterBand GetGroupFooterBandWithRecords2ByPeriods()
        {
            // Footer of the period group (level 2). It prints the period sums, the period balance
            // and the running balance.
            GroupFooterBand footerBand = new GroupFooterBand();

            XRTable footerTable = GetGroupFooterTableWithRecords2ByPeriods();
            footerBand.Controls.Add(footerTable);
            // A 20-unit gap after each period's totals before the next period begins.
            footerBand.HeightF = footerTable.HeightF + 20;
            footerBand.Level = 2;

            footerBand.PageBreak = DevExpress.XtraReports.UI.PageBreak.None;

            // Keeps the three total rows of a period on one page.
            footerBand.KeepTogether = true;
            return footerBand;
        }

        private XRTable GetGroupFooterTableWithRecords2ByPeriods()
        {
            XRTable reportFooterTable = new XRTable();
            reportFooterTable.BeginInit();
            reportFooterTable.LocationF = pdfReportLayout.TableLocationF;

            XRTableRow footerRow = new XRTableRow();

            // The label takes the period's Roman number from the current row. Its 890 width covers
            // all columns before Wn and Ma.
            XRTableCell footerCol = new XRTableCell()
            {
                Text = "Suma za okres [PeriodRomanNumber]",
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                WidthF = 890,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow.Cells.Add(footerCol);
            XRSummary debitBalanceTotal = new XRSummary() { Running = SummaryRunning.Report };

            // sumSum over the range set by the summary on this cell, shown under the Wn column.
            XRTableCell footerDebitColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","sumSum([DebitBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = debitBalanceTotal
            };
            footerRow.Cells.Add(footerDebitColumn);


            XRSummary creditBalanceTotal = new XRSummary() { Running = SummaryRunning.Report };


            XRTableCell footerCreditColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","sumSum([CreditBalance])")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = creditBalanceTotal
            };
            footerRow.Cells.Add(footerCreditColumn);

            reportFooterTable.Rows.Add(footerRow);

            XRTableRow footerRow2 = new XRTableRow();

            // Period balance: net of the rows that share the current Kind and PeriodNumber.
            XRTableCell footerCol2 = new XRTableCell()
            {
                Text = "Saldo za okres [PeriodRomanNumber]",
                WidthF = 890,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow2.Cells.Add(footerCol2);
            XRSummary periodDebitTotal = new XRSummary();
            debitBalanceTotal.Running = SummaryRunning.Report;

            // Sums over the whole data source, filtered by the same Kind and the same
            // PeriodNumber, and shows the debit excess or 0. Example: period 3 debits 500, credits
            // 200 gives 300.00 here and 0.00 in the credit cell.
            XRTableCell footerDebitColumn2 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif(([][[Kind] == [^.Kind]and[PeriodNumber] ==  [^.PeriodNumber]].Sum([DebitBalance]) )>[][[Kind] == [^.Kind]and[PeriodNumber] ==  [^.PeriodNumber]].Sum([CreditBalance]),[][[Kind] == [^.Kind]and[PeriodNumber] ==  [^.PeriodNumber]].Sum([DebitBalance]) -[][[Kind] == [^.Kind]and[PeriodNumber] ==  [^.PeriodNumber]].Sum([CreditBalance]),0 )")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = periodDebitTotal
            };
            footerRow2.Cells.Add(footerDebitColumn2);

            XRSummary periodCreditTotal = new XRSummary();
            creditBalanceTotal.Running = SummaryRunning.Report;
            // Credit side of the period balance. It repeats the same filters with debit and credit
            // swapped, so only one of the two cells is non-zero unless both are 0.
            string expression = "Iif(([][[Kind] == [^.Kind]and [PeriodNumber] ==  [^.PeriodNumber]].Sum([CreditBalance]))>[][[Kind] == [^.Kind]and[PeriodNumber] ==  [^.PeriodNumber]].Sum([DebitBalance]) ,[][[Kind] == [^.Kind]and[PeriodNumber] ==  [^.PeriodNumber]].Sum([CreditBalance]) -[][[Kind] == [^.Kind]and[PeriodNumber] ==  [^.PeriodNumber]].Sum([DebitBalance])  ,0 ) ";


            XRTableCell footerCreditColumn2 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text",expression)},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = periodCreditTotal
            };
            footerRow2.Cells.Add(footerCreditColumn2);

            reportFooterTable.Rows.Add(footerRow2);

            XRTableRow footerRow3 = new XRTableRow();

            // Running balance row from the first period through the current one.
            XRTableCell footerCol3 = new XRTableCell()
            {
                Text = "Saldo narastająco",
                WidthF = 890,
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow3.Cells.Add(footerCol3);

            new XRSummary() { Running = SummaryRunning.Report };
            // Uses PeriodNumber <= the current period, so earlier periods are included. Example:
            // debits 100, 50, 0 and credits 0, 0, 120 over periods 1–3 give 150 − 120 = 30.00 at
            // period 3.
            string expression2 = "Iif(([][[Kind] == [^.Kind]and[PeriodNumber] <=  [^.PeriodNumber]].Sum([DebitBalance]) )>[][[Kind] == [^.Kind]and[PeriodNumber] <=  [^.PeriodNumber]].Sum([CreditBalance]),[][[Kind] == [^.Kind]and[PeriodNumber] <=  [^.PeriodNumber]].Sum([DebitBalance]) -[][[Kind] == [^.Kind]and[PeriodNumber] <=  [^.PeriodNumber]].Sum([CreditBalance]),0 )";


            XRTableCell footerCreditColumn3 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text",expression2)},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow3.Cells.Add(footerCreditColumn3);

            XRSummary accumulatedCreditTotal = new XRSummary();
            creditBalanceTotal.Running = SummaryRunning.Report;
            // The credit side of the running balance, with the same <= filter. Example: debits
            // 100, credits 180 up to this period gives 80.00.
            string expression3 = "Iif(([][[Kind] == [^.Kind]and [PeriodNumber] <=  [^.PeriodNumber]].Sum([CreditBalance]))>[][[Kind] == [^.Kind]and[PeriodNumber] <=  [^.PeriodNumber]].Sum([DebitBalance]) ,[][[Kind] == [^.Kind]and[PeriodNumber] <=  [^.PeriodNumber]].Sum([CreditBalance]) -[][[Kind] == [^.Kind]and[PeriodNumber] <=  [^.PeriodNumber]].Sum([DebitBalance])  ,0 ) ";
            XRTableCell footerCreditColumn4 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text",expression3)},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
                Summary = accumulatedCreditTotal
            };
            footerRow3.Cells.Add(footerCreditColumn4);

            reportFooterTable.Rows.Add(footerRow3);

            reportFooterTable.AdjustSize();
            reportFooterTable.EndInit();

            return reportFooterTable;
        }

        private ReportFooterBand GetReportFooterBandWithRecords()
        {
            // Report footer printed once after all groups. It holds overall totals and balances
            // for each kind.
            ReportFooterBand footerBand = new ReportFooterBand();

            XRTable reportFooterTable = GetReportFooterTableWithRecords();
            footerBand.Controls.Add(reportFooterTable);
            footerBand.HeightF = reportFooterTable.HeightF;

            // Keeps all four total rows on one page.
            footerBand.KeepTogether = true;
            return footerBand;
        }

        private XRTable GetReportFooterTableWithRecords()
        {
            // Four rows: sum and balance for rows whose Kind text is 'Koszty niepodatkowe', then
            // the same two for 'Przychody niepodatkowe'. The records' Kind must match these
            // strings exactly for any amount to be counted.
            XRTable reportFooterTable = new XRTable();
            reportFooterTable.BeginInit();
            reportFooterTable.LocationF = pdfReportLayout.TableLocationF;

            XRTableRow footerRow = new XRTableRow();
            XRTableCell footerCol = new XRTableCell()
            {
                Text = "Podsumowanie Koszty niepodatkowe",
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                WidthF = 890,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow.Cells.Add(footerCol);

            // If the filtered sum is null or empty, the cell prints 0.00 instead of a blank.
            XRTableCell footerDebitColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif(IsNullOrEmpty([][[Kind] == 'Koszty niepodatkowe'].Sum([DebitBalance])),0.00,[][[Kind] == 'Koszty niepodatkowe'].Sum([DebitBalance]))")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow.Cells.Add(footerDebitColumn);


            XRTableCell footerCreditColumn = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif(IsNullOrEmpty([][[Kind] == 'Koszty niepodatkowe'].Sum([CreditBalance])),0.00,[][[Kind] == 'Koszty niepodatkowe'].Sum([CreditBalance]))")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow.Cells.Add(footerCreditColumn);

            reportFooterTable.Rows.Add(footerRow);

            XRTableRow footerRow2 = new XRTableRow();
            XRTableCell footerCol2 = new XRTableCell()
            {
                Text = "Saldo Koszty niepodatkowe",
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                WidthF = 890,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow2.Cells.Add(footerCol2);

            // Net balance of the cost-kind rows on the debit side. Example: debits 900, credits
            // 250 gives 650.00 here.
            XRTableCell footerDebitColumn2 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif([][[Kind] == 'Koszty niepodatkowe'].Sum([DebitBalance])>[][[Kind] == 'Koszty niepodatkowe'].Sum([CreditBalance] ),   [][[Kind] == 'Koszty niepodatkowe'].Sum([DebitBalance])-[][[Kind] == 'Koszty niepodatkowe'].Sum([CreditBalance]),0.00)")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow2.Cells.Add(footerDebitColumn2);


            // Credit-side net balance for cost-kind rows. The extra spaces inside the expression
            // do not change how it is evaluated.
            XRTableCell footerCreditColumn2 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif( [][[Kind] == 'Koszty niepodatkowe'].Sum([CreditBalance]) >                 [][[Kind] == 'Koszty niepodatkowe'].Sum([DebitBalance] ),                [][[Kind] == 'Koszty niepodatkowe'].Sum([CreditBalance]) -                [][[Kind] == 'Koszty niepodatkowe'].Sum([DebitBalance]),                0.00)")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow2.Cells.Add(footerCreditColumn2);

            reportFooterTable.Rows.Add(footerRow2);

            XRTableRow footerRow3 = new XRTableRow();
            XRTableCell footerCol3 = new XRTableCell()
            {
                Text = "Podsumowanie Przychody niepodatkowe",
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                WidthF = 890,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow3.Cells.Add(footerCol3);

            // Same null guard as the cost rows, applied to the profit-kind total debit.
            XRTableCell footerDebitColumn3 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif(IsNullOrEmpty([][[Kind] == 'Przychody niepodatkowe'].Sum([DebitBalance])),0.00,[][[Kind] == 'Przychody niepodatkowe'].Sum([DebitBalance]))")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow3.Cells.Add(footerDebitColumn3);


            XRTableCell footerCreditColumn3 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif(IsNullOrEmpty([][[Kind] == 'Przychody niepodatkowe'].Sum([CreditBalance])),0.00,[][[Kind] == 'Przychody niepodatkowe'].Sum([CreditBalance]))")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow3.Cells.Add(footerCreditColumn3);

            reportFooterTable.Rows.Add(footerRow3);

            XRTableRow footerRow4 = new XRTableRow();
            XRTableCell footerCol4 = new XRTableCell()
            {
                Text = "Saldo Przychody niepodatkowe",
                Borders = DevExpress.XtraPrinting.BorderSide.Right,
                BorderWidth = 0.5f,
                WidthF = 890,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                Padding = pdfReportLayout.Padding
            };
            footerRow4.Cells.Add(footerCol4);

            // Net balance of the profit-kind rows: debit excess or 0.00. Example: debits 100,
            // credits 700 gives 0.00 here and 600.00 in the next cell.
            XRTableCell footerDebitColumn4 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif( [][[Kind] == 'Przychody niepodatkowe'].Sum([DebitBalance]) > [][[Kind] == 'Przychody niepodatkowe'].Sum([CreditBalance] ),[][[Kind] == 'Przychody niepodatkowe'].Sum([DebitBalance]) -[][[Kind] == 'Przychody niepodatkowe'].Sum([CreditBalance]),0.00)")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow4.Cells.Add(footerDebitColumn4);


            // Credit excess for the profit-kind rows, or 0.00 when debits are greater or equal.
            XRTableCell footerCreditColumn4 = new XRTableCell()
            {
                ExpressionBindings =
                {new ExpressionBinding("BeforePrint","Text","Iif( [][[Kind] == 'Przychody niepodatkowe'].Sum([CreditBalance]) > [][[Kind] == 'Przychody niepodatkowe'].Sum([DebitBalance] ),[][[Kind] == 'Przychody niepodatkowe'].Sum([CreditBalance]) -[][[Kind] == 'Przychody niepodatkowe'].Sum([DebitBalance]),0.00)")},
                WidthF = 100,
                Borders = DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom,
                BorderWidth = 0.5f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Font = pdfReportLayout.FontBold,
                TextFormatString = "{0:N2}",
                Padding = pdfReportLayout.Padding,
            };
            footerRow4.Cells.Add(footerCreditColumn4);

            reportFooterTable.Rows.Add(footerRow4);


            reportFooterTable.AdjustSize();
            reportFooterTable.EndInit();

            return reportFooterTable;
        }

        public void ExportToExcel(NonTaxAccountsParamsViewModel viewModel, string fileName, bool detailedExport)
        {
            // The view model must be set before GetParametersDescription and the data source
            // builders read it.
            this._viewModel = viewModel;
            // One export service is created for the file name and used for both sheets, so they
            // end up in the same workbook.
            var exportService = new ExportToFileService(fileName);
            // The description is computed once and used for both sheets.
            var sheetDescription = GetParametersDescription();
            // The detailed records sheet is exported only on request and before the simple sheet.
            // Each call resets ColumnsDescriptions, so the sheets keep their own columns.
            if (detailedExport)
            {
                ExportDetailedData(exportService, "Zapisy na kontach", sheetDescription);
            }
            ExportSimpleData(exportService, "Konta niepodatkowe", sheetDescription);
            // Opens the written file with the program the operating system associates with its
            // extension.
            System.Diagnostics.Process.Start(fileName);
        }

        private void ExportSimpleData(ExportToFileService exportService, string sheetName, string sheetDescription)
        {
            // The cast works because CreateDataSource returns the List<NonTaxAccountDTO> assigned
            // to Accounts, filtered by the same rules as the balance report.
            var dataSource = (List<NonTaxAccountDTO>)CreateDataSource();

            // A fresh column list replaces any definitions left from the detailed sheet, so the
            // two sheets do not mix columns.
            exportService.ColumnsDescriptions = new List<Models.ExportGridColumnDefinition>();
            // FiledName must match a public property name of NonTaxAccountDTO. HeaderCaption is
            // the column title shown in the sheet.
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Konto", FiledName = "Account", FieldType = typeof(System.String), Width = 150 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Skrót konta", FiledName = "FullName", FieldType = typeof(System.String), Width = 300 });
            // Balances are declared as Double, so the sheet receives numeric cells rather than
            // text.
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Saldo Wn", FiledName = "DebitBalance", FieldType = typeof(System.Double), Width = 150 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Saldo Ma", FiledName = "CreditBalance", FieldType = typeof(System.Double), Width = 150 });
            // ShortKindDescription adds a column that marks each account as cost or profit, since
            // the sheet has no grouping by kind.
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Koszt/Przychód", FiledName = "ShortKindDescription", FieldType = typeof(System.String), Width = 150 });
            
            // Writes the account rows with the column definitions above into the named sheet.
            exportService.ExportToExcelSheet<NonTaxAccountDTO>(dataSource, sheetName, sheetDescription, true);
        }

        private void ExportDetailedData(ExportToFileService exportService, string sheetName, string sheetDescription)
        {
            // Calls the repository again through CreateDataSourceWithRecords, so the sheet gets
            // the same postings a record report would get for this view model.
            var dataSource = (List<NonTaxAccountsRecordsDTO>)CreateDataSourceWithRecords();

            // Replaces the column list for this sheet. It must be assigned before
            // ExportToExcelSheet is called.
            exportService.ColumnsDescriptions = new List<Models.ExportGridColumnDefinition>();
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Konto", FiledName = "Account", FieldType = typeof(System.String), Width = 150 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Skrót konta", FiledName = "FullName", FieldType = typeof(System.String), Width = 300 });
            // Exports Period, while the reports show PeriodRomanNumber.
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Okres", FiledName = "Period", FieldType = typeof(System.String), Width = 80 });
            // Both dates are declared as DateTime, so they go to the sheet as date values rather
            // than preformatted text.
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Data dok.", FiledName = "DocumentDate", FieldType = typeof(System.DateTime), Width = 120 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Data oper.", FiledName = "OperationDate", FieldType = typeof(System.DateTime), Width = 120 });
            // Includes EvidenceNumber alongside DocumentName. The PDF reports print only
            // DocumentName.
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Nnumer ewid.", FiledName = "EvidenceNumber", FieldType = typeof(System.String), Width = 150 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Numer dok.", FiledName = "DocumentName", FieldType = typeof(System.String), Width = 150 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Opis", FiledName = "Description", FieldType = typeof(System.String), Width = 150 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Wn", FiledName = "DebitBalance", FieldType = typeof(System.Double), Width = 150 });
            exportService.ColumnsDescriptions.Add(new Models.ExportGridColumnDefinition() { HeaderCaption = "Ma", FiledName = "CreditBalance", FieldType = typeof(System.Double), Width = 150 });

            // Writes the posting rows into their own sheet. The last argument is false here, while
            // the simple sheet passes true.
            exportService.ExportToExcelSheet<NonTaxAccountsRecordsDTO>(dataSource, sheetName, sheetDescription, false);
        }
    }
}
