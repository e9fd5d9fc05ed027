/*
 * Exports the tree list of an accounts-markers card index view to an XLSX or PDF file. Both export
 * paths follow the same order: reject the export when the tree list's node count is over a format
 * limit, ask for a save path, export under a wait cursor, report any exception, and offer to open
 * the file only after success. The PDF path also sets print options on the tree list control. It
 * wraps the control in a composite link whose page header, report header and page footer come from
 * XAML templates. Their data comes from company data, the report parameters and application info.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Tools;
using Sage.PL.Company.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Export;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Reports;
using Sage.PL.FK.Api.ViewLayer.Views;
using Sage.PL.Users.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Export
{
    public class JpkMarkersTreeListCardIndexExport : ITreeListCardIndexExport<AccountsMarkersTreeCardIndexView, AccountsMarkersParameters>
    {

        private readonly IShowMessage showMessageService;
        private readonly IPrintContextDataSource printContextDataSource;

        private readonly ILoginService loginService;
        private readonly IPeriodRepository periodRepository;
        private readonly ICompanyDataNavigator companyDataNavigator;
        private readonly IDateProvider dateProvider;
        private readonly IApplicationInfo applicationInfo;

        /// <summary>
        /// The template strings are static, so they are read from ReportTemplates once per type and
        /// shared by every instance. Each PDF export parses them into a fresh DataTemplate.
        /// </summary>
        private static string pageHeaderXaml = ReportTemplates.PageHeaderXaml;
        private static string reportHeaderXaml = ReportTemplates.ReportHeaderXaml;
        private static string pageFooterXaml = ReportTemplates.PageFooterXaml;
        /// <summary>
        /// Limits on the tree list's node count. The PDF limit is far lower than the Excel limit,
        /// so a list can be exportable to Excel but not to PDF.
        /// </summary>
        private const int UPPER_BOUND_EXCEL = 1000000;
        private const int UPPER_BOUND_PDF = 25000;

        public JpkMarkersTreeListCardIndexExport(IShowMessage showMessageService,
            IPrintContextDataSource printContextDataSource,
            ILoginService loginServic,
            IApplicationInfo applicationInfo,
            IPeriodRepository periodRepository,
            ICompanyDataNavigator companyDataNavigator,
            IDateProvider dateProvider)
        {
            this.showMessageService = showMessageService;
            this.printContextDataSource = printContextDataSource;
            loginService = loginServic;
            this.applicationInfo = applicationInfo;
            this.periodRepository = periodRepository;
            this.companyDataNavigator = companyDataNavigator;
            this.dateProvider = dateProvider;
        }

        public void ExportToExcel(AccountsMarkersTreeCardIndexView treeListView, AccountsMarkersParameters accountsMarkersParams)
        {
            bool exported = false;

            // The check uses a strict "greater than", so a count of exactly 1000000 passes and
            // 1000001 is rejected before any file dialog appears.
            if (UPPER_BOUND_EXCEL < treeListView.treeListView.Nodes.Count)
            {
                showMessageService.ShowError($"Liczba rekordów do wyeksportowania nie może przekraczać {UPPER_BOUND_EXCEL}.", null);
                return;
            }

            string initialFileName = CreateName();

            string selectedPath = ExportDataHelper.GetSavePath(showMessageService, initialFileName);

            // A null or empty path from the helper ends the export silently, with no file written
            // and no message shown.
            if (string.IsNullOrEmpty(selectedPath))
                return;

            // Data-aware export writes raw cell values rather than display text. Unbound
            // expression columns are written as computed values, not as formulas.
            XlsxExportOptionsEx xlsxExportOptionsEx = new XlsxExportOptionsEx {
                ExportType = ExportType.DataAware,
                RawDataMode = true,
                TextExportMode = TextExportMode.Value,
                SuppressEmptyStrings = true, 
                UnboundExpressionExportMode = UnboundExpressionExportMode.AsValue
            };
            ExportCustomizer custom = new ExportCustomizer();

            using (new WaitCursor())
            {
                try
                {
                    // The handler is attached inside the try so the matching detach in finally
                    // always runs, whether the export succeeds or throws.
                    xlsxExportOptionsEx.CustomizeCell += new CustomizeCellEventHandler(custom.CustomizeCell);

                    treeListView.treeListView.ExportToXlsx(selectedPath, xlsxExportOptionsEx);

                    exported = true;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(exc.Message);

                    showMessageService.ShowError("Eksport danych do Excela nie powiódł się.\n" + exc.Message, null);
                }
                finally
                {
                    // Removing a new delegate instance works because delegate equality compares
                    // the target object and method, so this detaches the handler added above.
                    xlsxExportOptionsEx.CustomizeCell -= new CustomizeCellEventHandler(custom.CustomizeCell);
                    MemoryCleanupHelper.Collect(false);
                }
            }

            // The question is asked only when the export set the flag. A failed export has already
            // shown its error and skips this.
            if (exported && showMessageService.ShowQuestion("Zakończono eksport danych do Excel.\n Czy chcesz otworzyć plik?", null) == MessageResult.Yes)
            {
                Process.Start(selectedPath);
            }

        }


        public void ExportToPDF(AccountsMarkersTreeCardIndexView treeListView, AccountsMarkersParameters accountsMarkersParams)
        {
            bool exported = false;
            if (UPPER_BOUND_PDF < treeListView.treeListView.Nodes.Count)
            {
                showMessageService.ShowError($"Liczba rekordów do wyeksportowania nie może przekraczać {UPPER_BOUND_PDF}.", null);
                return;
            }
            string selectedPath = ExportDataHelper.GetSavePathPdf(showMessageService, CreateName(), "");

            if (string.IsNullOrEmpty(selectedPath))
                return;

            // The array holds three entries in fixed positions. Index 0 is the year line, 1 is the
            // account mask plus the assigned-positions flag, and 2 is the constant report label.
            var parameters = CreateParameters(accountsMarkersParams);

            using (new WaitCursor())
            {
                try
                {
                    // These print settings are set directly on the view's tree list control, so
                    // they remain on that control after the export.
                    treeListView.treeListView.PrintAutoWidth = true;
                    treeListView.treeListView.PrintExpandButtons = false;
                    treeListView.treeListView.PrintFixedTotalSummary = false;
                    treeListView.treeListView.PrintTotalSummary = true;
                    treeListView.treeListView.PrintRootIndent = false;

                    Style cellStyle = new Style();
                    cellStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontSizeProperty, 10D));
                    treeListView.treeListView.PrintCellStyle = cellStyle;

                    // The page header repeats on every page with name, address, NIP and year. The
                    // report header appears once and also carries the report label and the
                    // account/flag line.
                    string[] pageHeaderData = new string[4];
                    string[] reportHeaderData = new string[6];

                    var date = dateProvider.GetCurrentPostingDate();
                    var companyData = companyDataNavigator.GetCompanyData(date);

                    // When ApartmentNo is null or empty, nothing follows the house number except
                    // the single separating space. Otherwise "/" and the apartment number follow
                    // that space.
                    var companyAddress = $"{companyData.Address.PostCode} {companyData.Address.City} ul. {companyData.Address.Street} {companyData.Address.HouseNo} {(string.IsNullOrEmpty(companyData.Address.ApartmentNo) ? "" : "/" + companyData.Address.ApartmentNo)}";

                    reportHeaderData[0] = pageHeaderData[0] = companyData.Name;
                    reportHeaderData[1] = pageHeaderData[1] = companyAddress;
                    reportHeaderData[2] = pageHeaderData[2] = "NIP: " + companyData.Nip;

                    reportHeaderData[3] = parameters[2];
                    reportHeaderData[4] = pageHeaderData[3] = parameters[0];
                    reportHeaderData[5] = parameters[1];

                    // create a PrintableControlLink
                    var link = new CompositeLink(new List<TemplatedLink>
                    {
                        new PrintableControlLink(treeListView.treeListView)
                    });

                    // define templates
                    link.PageHeaderTemplate = CreateTemplate((pageHeaderXaml)); 
                    link.PageHeaderData = pageHeaderData;
                    link.ReportHeaderTemplate = CreateTemplate(reportHeaderXaml); 
                    link.ReportHeaderData = reportHeaderData;
                    link.PageFooterTemplate = CreateTemplate(pageFooterXaml);
                    // The footer date is the current local date in yyyy-MM-dd form, not the
                    // posting date used above for the company data.
                    link.PageFooterData = "Druk:  " + DateTime.Now.ToString("yyyy-MM-dd") + " " + applicationInfo.ProductNameWithLineAndCompany + " " + applicationInfo.ProductVersion.GetReadableVersion();

                    link.Landscape = true;
                    link.Margins = new Margins(20, 20, 20, 20);
                    // A new link is built on every call, so this subscription belongs to that
                    // link's printing system only.
                    link.PrintingSystem.BeforeBuildPages += OnBeforeBuildPages;

                    // export
                    link.ExportToPdf(selectedPath);

                    exported = true;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(exc.Message);

                    showMessageService.ShowError("Eksport danych do PDF nie powiódł się.\n" + exc.Message, null);
                }
                finally
                {
                    MemoryCleanupHelper.Collect(false);
                }
            }

            if (exported && showMessageService.ShowQuestion("Zakończono eksport danych do PDF.\n Czy chcesz otworzyć plik?", null) == MessageResult.Yes)
            {
                Process.Start(selectedPath);
            }
        }

        /// <summary>
        /// Runs before the pages are built. It stops the page footer from printing on the page that
        /// carries the report footer.
        /// </summary>
        private void OnBeforeBuildPages(object sender, EventArgs e)
        {
            PrintingSystemBase ps = sender as PrintingSystemBase;

            // SingleOrDefault yields null when there is no page-footer band and throws when there
            // is more than one. Either way the footer setting below is skipped.
            DocumentBand footer = (ps.PrintingDocument.Root as DocumentBand).Bands.SingleOrDefault(x => x.Kind == DocumentBandKind.PageFooter);

            if (footer != null)
            {
                footer.PrintOn = PrintOnPages.NotWithReportFooter;
            }
        }

        /// <summary>
        /// Parses a template string with the WPF presentation namespace as the default and with the
        /// x, dxe and dxp prefixes predeclared. This lets the template XAML use those prefixes
        /// without declaring them itself.
        /// </summary>
        private DataTemplate CreateTemplate(string xaml)
        {
            ParserContext parserContext = new ParserContext();
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            parserContext.XmlnsDictionary.Add("dxe", "http://schemas.devexpress.com/winfx/2008/xaml/editors");
            parserContext.XmlnsDictionary.Add("dxp", "http://schemas.devexpress.com/winfx/2008/xaml/printing");

            // Parsing happens on each call, and the cast throws if the XAML root is not a
            // DataTemplate. In ExportToPDF that exception is caught and reported as a failed
            // export.
            return (DataTemplate)XamlReader.Parse(xaml, parserContext);
        }

        /// <summary>
        /// The year comes from the date provider, not from the parameters. The account value and
        /// the assigned-positions flag are joined into entry 1 with a newline between them.
        /// </summary>
        private string[] CreateParameters(AccountsMarkersParameters accountsMarkersParams)
        {
            string[] paramList = new string[3];
            paramList[0] = "ROK: " + dateProvider.GetCurrentYear();

            paramList[1] = "Konto/maska: " + accountsMarkersParams.Account.Value;

            // The flag is written as "tak" when true and "nie" when false, and a trailing space is
            // appended after it.
            var showAssignedPositionsParametr = accountsMarkersParams.ShowOnlyAssignedPositions.Value ? "tak" : "nie";
            paramList[1] += Environment.NewLine + "Pokaż tylko konta z przypisaną pozycją układu: " + showAssignedPositionsParametr + " ";
            paramList[2] = "Znaczniki_JPK_KR";

            return paramList;
        }

        /// <summary>
        /// Returns the same fixed base file name for both Excel and PDF, so it is the initial name
        /// passed to both save-path helpers.
        /// </summary>
        private string CreateName()
        {
            return "Nadawanie_znacznikow_JPK_KR_PD";
        }
    }
}
