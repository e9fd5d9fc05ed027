/*
 * Exports an accounting-turnovers tree list view to an XLSX or PDF file chosen by the user. Each
 * export first checks the node count against a per-format limit and asks for a path, and an empty
 * path cancels. The Excel path writes data-aware output through a cell customizer that is hooked
 * to the options only while the export runs. The PDF path sets print options on the view, fills
 * header arrays from company data and the turnover parameters, and wraps the view in a composite
 * link with templates parsed from XAML. Both paths clean up in finally and, on success, offer to
 * open the file.
 */
using DevExpress.Export;
using DevExpress.Xpf.Grid.TreeList;
using DevExpress.Xpf.Printing;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;
using Sage.PL.App.Interfaces;
using Sage.PL.Company.Interfaces.Repositories;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Export;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Reports;
using Sage.PL.FK.Api.ViewLayer.Views;
using Sage.PL.Users.Interfaces.Services;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace Sage.PL.FK.Api.ApplicationLayer.Export
{
	public class AccountingTurnoversTreeListCardIndexExport : ITreeListCardIndexExport<AccountingTurnoversTreeCardIndexView, AccountingTurnoverParameters>
	{
		private IShowMessage showMessageService;
		private readonly IPrintContextDataSource printContextDataSource;
		private readonly ILoginService loginService;
		private readonly IApplicationInfo applicationInfo;
		private readonly IPeriodRepository periodRepository;
		private readonly ICompanyDataNavigator companyDataNavigator;
		private readonly IDateProvider dateProvider;
		/// <summary>
		/// Node-count limits: the Excel export refuses more than 1,000,000 nodes in the view's
		/// Nodes collection, and the PDF export refuses more than 25,000.
		/// </summary>
		private const int UPPER_BOUND_EXCEL = 1000000;
		private const int UPPER_BOUND_PDF = 25000;
		/// <summary>
		/// The template XAML strings are read once, when the type initializes, and are parsed into
		/// a new DataTemplate by CreateTemplate on every PDF export.
		/// </summary>
		private static string pageHeaderXaml = ReportTemplates.PageHeaderXaml;
		private static string reportHeaderXaml = ReportTemplates.ReportHeaderXaml;
		private static string pageFooterXaml = ReportTemplates.PageFooterXaml;

		public AccountingTurnoversTreeListCardIndexExport(IShowMessage showMessageService
			, IPrintContextDataSource printContextDataSource
			, ILoginService loginServic
			, IApplicationInfo applicationInfo
			, IPeriodRepository periodRepository
			, ICompanyDataNavigator companyDataNavigator
			, IDateProvider dateProvider)
		{
			this.showMessageService = showMessageService;
			this.printContextDataSource = printContextDataSource;
			loginService = loginServic;
			this.applicationInfo = applicationInfo;
			this.periodRepository = periodRepository;
			this.companyDataNavigator = companyDataNavigator;
			this.dateProvider = dateProvider;
		}

		public void ExportToExcel(AccountingTurnoversTreeCardIndexView treeListView, AccountingTurnoverParameters turnoverParams)
		{
			bool success = false;

			if (treeListView.treeListView.Nodes.Count > UPPER_BOUND_EXCEL)
			{
				showMessageService.ShowError($"Liczba rekordów do wyeksportowania nie może przekraczać {UPPER_BOUND_EXCEL}.");
				return;
			}

			// The default name comes from the turnover parameters, and the user can change it in
			// the save dialog.
			var defaultFileName = CreateName(turnoverParams);
			var fileName = ExportDataHelper.GetSavePath(showMessageService, defaultFileName);

			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}

			#region Set xlExportOptions

			// Data-aware raw export writes cell values rather than display text, and unbound
			// expressions are written as computed values.
			var xlExportOptions = new XlsxExportOptionsEx
			{
				ExportType = ExportType.DataAware,
				RawDataMode = true,
				TextExportMode = TextExportMode.Value,
				SuppressEmptyStrings = true,
				UnboundExpressionExportMode = UnboundExpressionExportMode.AsValue
			};

			#endregion

			// The customizer is chosen per export: inactive-accounts views get the variant that
			// applies per-node number formats.
			ExportCustomizer exportCustomizer = CreateExportCostomizer(treeListView, turnoverParams);
			using (new WaitCursor())
			{
				try
				{
					// The handler is attached just before the export and removed in finally, so
					// the options never keep the customizer after a success or a failure.
					xlExportOptions.CustomizeCell += exportCustomizer.CustomizeCell;
					treeListView.treeListView.ExportToXlsx(fileName, xlExportOptions);
					success = true;
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
					showMessageService.ShowError($"Eksport danych do Excela nie powiódł się.\n{ex.Message}");
				}
				finally
				{
					xlExportOptions.CustomizeCell -= exportCustomizer.CustomizeCell;
					MemoryCleanupHelper.Collect(false);
				}
			}

			// A caught exception leaves success false, so the open prompt appears only after a
			// completed export; Process.Start opens the file with its associated application.
			if (success && showMessageService.ShowQuestion("Zakończono eksport danych do Excel.\n Czy chcesz otworzyć plik?") == MessageResult.Yes)
			{
				Process.Start(fileName);
			}
		}

		private ExportCustomizer CreateExportCostomizer(AccountingTurnoversTreeCardIndexView treeListView, AccountingTurnoverParameters turnoverParams)
		{
			// This checks the view's current filter state, so calling it before every export keeps
			// the customizer in step with what is shown.
			if (treeListView.IsShowingOnlyInactiveAccounts())
			{
				return new InactiveAccountsExportCustomizer(treeListView);
			}

			return new ExportCustomizer();
		}

		public void ExportToPDF(AccountingTurnoversTreeCardIndexView treeListView, AccountingTurnoverParameters turnoverParams)
		{
			bool success = false;

			if (treeListView.treeListView.Nodes.Count > UPPER_BOUND_PDF)
			{
				showMessageService.ShowError($"Liczba rekordów do wyeksportowania nie może przekraczać {UPPER_BOUND_PDF}.");
				return;
			}

			var filename = ExportDataHelper.GetSavePathPdf(showMessageService);

			if (string.IsNullOrEmpty(filename))
			{
				return;
			}

			// Index 0 holds the fiscal-year line, index 1 the multi-line settings summary and
			// index 2 the report title; the header arrays below rely on this order.
			var parameters = CreateParameters(turnoverParams);

			using (new WaitCursor())
			{
				try
				{
					// These print options are written onto the live view, because the printable
					// link renders the view as configured.
					treeListView.treeListView.PrintAutoWidth = true;
					treeListView.treeListView.PrintExpandButtons = false;
					treeListView.treeListView.PrintFixedTotalSummary = false;
					treeListView.treeListView.PrintTotalSummary = true;
					treeListView.treeListView.PrintRootIndent = false;

					var style = new Style();
					style.Setters.Add(new Setter(Control.FontSizeProperty, 10d));
					treeListView.treeListView.PrintCellStyle = style;

					// The page header repeats company name, address, tax id and year on every
					// page, while the report header adds the title and settings summary once at
					// the start.
					var pageHeaderData = new string[4];
					var reportHeaderData = new string[6];

					var postingDate = dateProvider.GetCurrentPostingDate();
					var companyData = companyDataNavigator.GetCompanyData(postingDate);

					// The address joins post code, city, street and house number, and appends "/"
					// plus the apartment number only when one is present.
					var addresStr = companyData.Address.PostCode + " " + companyData.Address.City + " ul. " + companyData.Address.Street + " " + companyData.Address.HouseNo
						+ " " + (string.IsNullOrEmpty(companyData.Address.ApartmentNo) ? "" : "/" + companyData.Address.ApartmentNo);

					reportHeaderData[0] = pageHeaderData[0] = companyData.Name;
					reportHeaderData[1] = pageHeaderData[1] = addresStr;
					reportHeaderData[2] = pageHeaderData[2] = "NIP: " + companyData.Nip;
					reportHeaderData[3] = parameters[2];
					reportHeaderData[4] = pageHeaderData[3] = parameters[0];
					reportHeaderData[5] = parameters[1];

					var link = new CompositeLink(new[]
					{
						new PrintableControlLink(treeListView.treeListView)
					});

					link.PageHeaderTemplate = CreateTemplate(pageHeaderXaml);
					link.PageHeaderData = pageHeaderData;

					link.ReportHeaderTemplate = CreateTemplate(reportHeaderXaml);
					link.ReportHeaderData = reportHeaderData;

					link.PageFooterTemplate = CreateTemplate(pageFooterXaml);
					// The footer shows the print date in yyyy-MM-dd form, the product name and a
					// readable version string.
					link.PageFooterData = "Druk:  " + DateTime.Now.ToString("yyyy-MM-dd") + " " + applicationInfo.ProductNameWithLineAndCompany + " " + VersionHelpers.GetReadableVersion(applicationInfo.ProductVersion);

					link.Landscape = true;
					// System.Drawing.Printing.Margins uses hundredths of an inch, so each margin
					// is 0.2 inch.
					link.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);
					// The handler runs while the printing system builds pages during ExportToPdf
					// below.
					link.PrintingSystem.BeforeBuildPages += OnBeforeBuildPages;

					link.ExportToPdf(filename);
					success = true;
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
					// A failed PDF export is traced and reported to the user, and
					// returning skips the open prompt.
					showMessageService.ShowError($"Eksport danych do PDF nie powiódł się.\n{ex.Message}");
					return;
				}
				finally
				{
					MemoryCleanupHelper.Collect(false);
				}
			}

			if (success && showMessageService.ShowQuestion("Zakończono eksport danych do PDF.\n Czy chcesz otworzyć plik?") == MessageResult.Yes)
			{
				Process.Start(filename);
			}
		}

		private void OnBeforeBuildPages(object sender, EventArgs e)
		{
			// Only a single DetailReport band among the root bands is handled; SingleOrDefault
			// yields null when there is none, and setting NotWithReportFooter keeps detail rows
			// off the page that carries the report footer.
			var documentBand = (sender as PrintingSystemBase).PrintingDocument.Root.Bands.SingleOrDefault(x => x.Kind == DocumentBandKind.DetailReport);

			if (documentBand != null)
			{
				documentBand.PrintOn = PrintOnPages.NotWithReportFooter;
			}
		}

		private DataTemplate CreateTemplate(string xaml)
		{
			// The parser context pre-registers the default WPF and x namespaces plus dxe and dxp
			// prefixes for DevExpress editors and printing, so the template XAML can use them
			// without declaring them.
			var context = new ParserContext();
			context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
			context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
			context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
			context.XmlnsDictionary.Add("dxe", "http://schemas.devexpress.com/winfx/2008/xaml/editors");
			context.XmlnsDictionary.Add("dxp", "http://schemas.devexpress.com/winfx/2008/xaml/printing");

			return (DataTemplate)XamlReader.Parse(xaml, context);
		}

		private string[] CreateParameters(AccountingTurnoverParameters turnoverParams)
		{
			// Year and month of PeriodFrom are parsed back to ints to look up the fiscal year
			// containing that term; its Name becomes the "ROK" line.
			var year = turnoverParams.PeriodFrom.Value.ToString("yyyy");
			var month = turnoverParams.PeriodFrom.Value.ToString("MM");

			string[] parameters = new string[3];

			parameters[0] = "ROK: " + periodRepository.ReadYearForTerm(int.Parse(year), int.Parse(month)).Name;
			parameters[1] = "Konto/maska: " + turnoverParams.Account.Value;
			parameters[1] += $"{Environment.NewLine}Aktywność konta: " + turnoverParams.Kind.Value;
			// This line starts with "Obroty z ksiąg" and appends the buffer phrase and the
			// year-end-transfer phrase only when each flag is set.
			parameters[1] += $"{Environment.NewLine}Obroty z ksiąg" + (turnoverParams.Buffer.Value ? " i bufora" : "") + (turnoverParams.YearEndTransfer.Value ? " z kwotami wyksięgowanymi na konto \"Wynik finansowy\"" : "");
			parameters[1] += $"{Environment.NewLine}Okres: od " + turnoverParams.PeriodFrom.Value.ToString("MM-yyyy") + " do " + turnoverParams.PeriodTo.Value.ToString("MM-yyyy");
			parameters[1] += $"{Environment.NewLine}BO w obrotach narastająco: " + (turnoverParams.IncludeBO.Value ? "tak" : "nie");
			parameters[1] += $"{Environment.NewLine}Konta pozabilansowe: " + (turnoverParams.OffBalanceAccounts.Value ? "tak" : "nie");
			// An empty currency filter is shown as "Wszystkie".
			parameters[1] += $"{Environment.NewLine}Waluty: " + (!string.IsNullOrEmpty(turnoverParams.EXTCurrency.Value) ? turnoverParams.EXTCurrency.Value : "Wszystkie");
			parameters[2] = "Obroty na kontach";

			return parameters;
		}

		private string CreateName(AccountingTurnoverParameters turnoverParams)
		{
			// Only the first ten semicolon-separated accounts are kept in the name. For example,
			// with "100;101;...;111" (12 entries), accounts[10] is "110", found at index 40, so
			// the name keeps "100;...;109;" and appends "[...]". With ten or fewer entries
			// findIndex is at most 10, and the whole value is used.
			var accounts = turnoverParams.Account.Value.Split(';');
			var findIndex = accounts.Length > 10 ? turnoverParams.Account.Value.IndexOf(accounts[10]) : accounts.Length;
			var defaultName = "Obroty_" + ((findIndex > 10) ? turnoverParams.Account.Value.Substring(0, findIndex) + "[...]" : turnoverParams.Account.Value) + "_" + turnoverParams.PeriodFrom.Value.ToString("MM.yyyy") + "-" + turnoverParams.PeriodTo.Value.ToString("MM.yyyy");
			defaultName += $"_Bufor-" + ((turnoverParams.Buffer.Value) ? $"oznaczony" : $"nieoznaczony");
			defaultName += $"_RZiS-" + ((turnoverParams.YearEndTransfer.Value) ? $"doliczony" : $"niedoliczony");

			// Mask wildcards are replaced with words, e.g. "4*" becomes "4Wszystkie" and "?"
			// becomes "_Pojedyncza-zmienna"; the currency suffix is added after this, so it is
			// never rewritten.
			if (defaultName.Contains("*") || defaultName.Contains("?"))
			{
				defaultName = defaultName.Replace("?", "_Pojedyncza-zmienna");
				defaultName = defaultName.Replace("*", "Wszystkie");
			}

			defaultName += "_Waluty-" + (!string.IsNullOrEmpty(turnoverParams.EXTCurrency.Value) ? turnoverParams.EXTCurrency.Value : "Wszystkie");

			return defaultName;
		}
	}

	/// <summary>
	/// Base cell formatter for the Excel export: Calc columns get a two-decimal numeric format, and
	/// Boolean columns show true as "Tak" and false as an empty cell, so SuppressEmptyStrings can
	/// leave the cell blank.
	/// </summary>
	internal class ExportCustomizer
	{
		public virtual void CustomizeCell(CustomizeCellEventArgs e)
		{
			// Null values and plain event args are left unhandled, so the exporter uses its
			// default output for them.
			if (e.Value != null)
			{
				CustomizeCellEventArgsExtended extenedArg = e as CustomizeCellEventArgsExtended;
				if (extenedArg != null)
				{
					if (extenedArg.Column.ColEditType == ColumnEditTypes.Calc)
					{
						e.Formatting.NumberFormat = DevExpress.Export.Xl.XlNumberFormat.Number2;
						e.Formatting.FormatType = DevExpress.Utils.FormatType.Numeric;
					}

					if (extenedArg.Column.ColEditType == ColumnEditTypes.Boolean)
					{
						e.Value = e.Value is bool && (bool)e.Value == false ? null : e.Value is bool && (bool)e.Value == true ? "Tak" : e.Value;
					}

					// Handled is set for every non-null extended cell, including columns that are
					// neither Calc nor Boolean, which keeps their values unchanged.
					e.Handled = true;
				}
			}
		}
	}

	/// <summary>
	/// Formatter used when the view shows only inactive accounts; it replaces the base behavior
	/// completely and does not call it, so Boolean columns are not mapped here.
	/// </summary>
	internal class InactiveAccountsExportCustomizer : ExportCustomizer
	{
		private AccountingTurnoversTreeCardIndexView treeListView;

		public InactiveAccountsExportCustomizer(AccountingTurnoversTreeCardIndexView treeListView)
		{
			this.treeListView = treeListView;
		}

		public override void CustomizeCell(CustomizeCellEventArgs e)
		{
			if (e.Value != null)
			{
				CustomizeCellEventArgsExtended extenedArg = e as CustomizeCellEventArgsExtended;
				if (extenedArg != null && extenedArg.Column.ColEditType == ColumnEditTypes.Calc)
				{
					var rowNode = extenedArg.Row as TreeListNodeWrapper;
					if (rowNode != null && rowNode != null)
					{
						// When the view returns a non-empty display cover for the node, that
						// string becomes a custom Excel number format and the value is set to 0,
						// so the format string decides what the cell shows.
						var displayCover = treeListView.GetNodeDisplayCover(rowNode.Node);
						if (!string.IsNullOrEmpty(displayCover))
						{
							e.Formatting.NumberFormat = displayCover;
							e.Formatting.FormatType = DevExpress.Utils.FormatType.Custom;
							e.Value = 0;
						}
						else
						{
							// Without a cover, the cell keeps its value and gets the same
							// two-decimal numeric format as the base customizer.
							e.Formatting.NumberFormat = DevExpress.Export.Xl.XlNumberFormat.Number2;
							e.Formatting.FormatType = DevExpress.Utils.FormatType.Numeric;
						}

						// Non-Calc cells and rows that are not tree-node wrappers stay unhandled
						// and export with default formatting.
						e.Handled = true;
					}
				}
			}
		}
	}
}
