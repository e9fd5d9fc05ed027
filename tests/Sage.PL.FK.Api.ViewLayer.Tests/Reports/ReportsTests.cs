/*
 * Checks the printed and exported output of the non-tax accounts reports, the CIT advance payment
 * print and the bank transfer summary. The company data is the shared non-tax accounts data plus
 * two declarations. Each test resolves a report from a host container started with that data and
 * feeds it a loaded view model or rows. It then checks either the report's DataSource list or the
 * text lines of its PDF export. Prints that open their file afterwards run through Opening, and
 * tests that write files into the temp folder delete them when done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DevExpress.XtraReports.UI;
using MiniExcelLibs;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Providers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Reports;
using Sage.PL.FK.Api.ViewLayer.Reports;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Reports
{
    /// <summary>
    /// The non-tax accounts prints and export, the CIT advance print and the bank transfer summary.
    /// </summary>
    public class ReportsTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own container,
        /// data and login. The user Id 7 is the same as TestHost's default login.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(Data(), new LoginService { CurrentUser = new User { Id = 7, Login = "jan" } });

        /// <summary>
        /// The non-tax accounts' data with the shipped CIT advance declaration (1) and its copy under another title (2).
        /// </summary>
        private static CompanyData Data()
        {
            var data = NonTaxAccountsTests.Data();
            // The declaration file is read from the folder of the module's assembly. CodeBase is a
            // URI, so LocalPath turns it into a file path before it is combined with the module's
            // file name.
            var shipped = CompanyData.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ViewLayerModule).Assembly.CodeBase).LocalPath), ViewLayerModule.CompanyDataFileName));
            // Every shipped field is copied under DeclarationId 2 with the same values, except
            // field 1011, whose text changes, so the advance payment test can tell the two
            // declarations apart.
            data.DeclarationFields = shipped.DeclarationFields.Concat(shipped.DeclarationFields.Select(f => new DeclarationDataFieldDTO
            {
                DeclarationId = 2, FieldNumber = f.FieldNumber, AmountValue = f.AmountValue, DateValue = f.DateValue, Description = f.Description,
                StringValue = f.FieldNumber == 1011 ? "Zaliczka CIT druga" : f.StringValue
            })).ToList();
            return data;
        }

        /// <summary>
        /// Runs a print or export that opens its file afterwards; no program opens files here.
        /// </summary>
        private static void Opening(Action print)
        {
            try
            {
                // Any exception other than Win32Exception still fails the test; the assertions
                // that follow read the file the print left behind.
                print();
            }
            catch (Win32Exception)
            {
            }
        }

        private static string[] Printed(XtraReport report)
        {
            // GetTempFileName creates an empty file that the export overwrites. The file is read
            // back as text lines and deleted before returning, so callers can match the printed
            // text line by line.
            string path = Path.GetTempFileName();
            report.ExportToPdf(path);
            var lines = File.ReadAllLines(path);
            File.Delete(path);
            return lines;
        }

        [Fact]
        public void TheBalancesReportPrintsTheAccountsOfTheChosenKind()
        {
            var viewModel = NonTaxAccountsTests.Load(this.host);
            // Only cost accounts are listed: 401 appears with its 70, and 202 does not.
            viewModel.CostAccountsVisible = true;

            var lines = Printed(this.host.Resolve<INonTaxAccountsReport<NonTaxAccountsParamsViewModel>>().CreateReport(viewModel));

            Assert.Contains(lines, l => l.Contains("konta kosztowe, okres 2025-05 narastająco"));
            Assert.Contains(lines, l => l.StartsWith("401\tZużycie materiałów\t70"));
            Assert.DoesNotContain(lines, l => l.StartsWith("202"));
            Assert.Contains("Rok obrachunkowy: 2025", lines);
        }

        [Fact]
        public void TheRecordsReportsPrintTheRecordsOfTheSelectedAccounts()
        {
            var viewModel = NonTaxAccountsTests.Load(this.host);
            var report = this.host.Resolve<INonTaxAccountsReport<NonTaxAccountsParamsViewModel>>();
            // Selecting 202 limits the by-accounts data to its records: period IV with credit
            // balance 40 and period V with 10, all tagged with 202's kind.
            viewModel.SelectedAccounts.Add(viewModel.Accounts.Single(a => a.Account == "202"));

            var byAccounts = (List<NonTaxAccountsRecordsDTO>)report.CreateReportWithRecordsByAccounts(viewModel).DataSource;
            Assert.Equal(new[] { ("IV", 40m), ("V", 10m) }, byAccounts.Select(r => (r.PeriodRomanNumber, r.CreditBalance)));
            Assert.All(byAccounts, r => Assert.Equal(("202", "Przychody niepodatkowe"), (r.Account, r.Kind)));

            // With the selection cleared and financial results excluded, the by-periods data lists
            // 401 before 202, and its printout has a line containing PK 7.
            viewModel.SelectedAccounts.Clear();
            viewModel.IncludeFinancialResults = false;
            var byPeriods = report.CreateReportWithRecordsByPeriods(viewModel);
            Assert.Equal(new[] { "401", "202" }, ((List<NonTaxAccountsRecordsDTO>)byPeriods.DataSource).Select(r => r.Account));
            Assert.Contains(Printed(byPeriods), l => l.Contains("PK 7"));
        }

        [Fact]
        public void TheExcelExportWritesTheAccountsAndTheirRecords()
        {
            var viewModel = NonTaxAccountsTests.Load(this.host);
            // A fresh GUID name keeps runs from reading each other's workbook.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");

            Opening(() => this.host.Resolve<INonTaxAccountsReport<NonTaxAccountsParamsViewModel>>().ExportToExcel(viewModel, path, true));

            Assert.Equal(new[] { "Zapisy na kontach", "Konta niepodatkowe" }, MiniExcel.GetSheetNames(path));
            // MiniExcel returns numbers as doubles, hence 70d and 0d. Row 0 is the heading line
            // starting with the filter text, and row 2 holds account 401.
            var accounts = MiniExcel.Query(path, sheetName: "Konta niepodatkowe").Cast<IDictionary<string, object>>().Select(r => r.Values.ToList()).ToList();
            Assert.StartsWith("Konta niepodatkowe:  wszystkie konta", (string)accounts[0][0]);
            Assert.Equal(new object[] { "401", "Zużycie materiałów", 70d, 0d, "Koszt" }, accounts[2]);
            // The count covers every row MiniExcel reads from the records sheet.
            Assert.Equal(5, MiniExcel.Query(path, sheetName: "Zapisy na kontach").Count());
            File.Delete(path);
        }

        [Fact]
        public void TheAdvancePaymentPrintsTheFieldsOfEachDeclarationOnly()
        {
            var report = this.host.Resolve<IAdvancePaymentReport>();

            // Declaration 1 is printed first, so the second print has to replace the report's
            // field list rather than extend it. Afterwards every field belongs to declaration 2.
            Opening(() => report.PrintAdvancePayment((long)DeclarationType.Kwartalny, 1));
            Opening(() => report.PrintAdvancePayment((long)DeclarationType.Kwartalny, 2));

            Assert.All(((AdvancePaymentReport)report).DeclarationDataField, f => Assert.Equal(2, f.DeclarationId));
            // Of the matching temp PDFs, the newest by write time is taken as the last print's
            // file.
            string file = Directory.GetFiles(Path.GetTempPath(), "Zaliczka CIT kwartalna 2026*.pdf").OrderBy(File.GetLastWriteTime).Last();
            var lines = File.ReadAllLines(file);
            Assert.Contains("Okres: od 2026-01-01 do 2026-03-31, stawka podatku 19%.", lines);
            Assert.Contains(lines, l => l.StartsWith("Kwartał 7\t"));
            // Every advance payment PDF is removed so that later runs do not pick up an older
            // file.
            Directory.GetFiles(Path.GetTempPath(), "Zaliczka CIT*.pdf").ToList().ForEach(File.Delete);
        }

        [Fact]
        public void TheBankTransferSummaryNumbersOneTransferPerContractor()
        {
            XtraReport designed = null;
            // DesignerShown is a static event, so the handler is removed right after EditReport.
            // Until then it captures the report the helper opens in the designer.
            Action<XtraReport> shown = r => designed = r;
            ReportDesignTool.DesignerShown += shown;
            // Gamma is unselected and must not appear, while Beta has two documents.
            var rows = new List<WhiteListAccountsVerificationData2>
            {
                new WhiteListAccountsVerificationData2 { IsSelected = true, ContractorName = "Beta", ContractorPosition = 2, AmountOfTransaction = 100, DocumentNumber = "FZ 1" },
                new WhiteListAccountsVerificationData2 { IsSelected = true, ContractorName = "Alfa", ContractorPosition = 1, AmountOfTransaction = 50, DocumentNumber = "FZ 2" },
                new WhiteListAccountsVerificationData2 { IsSelected = false, ContractorName = "Gamma", ContractorPosition = 3 },
                new WhiteListAccountsVerificationData2 { IsSelected = true, ContractorName = "Beta", ContractorPosition = 2, AmountOfTransaction = 20, DocumentNumber = "FZ 3" }
            };

            this.host.Resolve<IRepSummaryBankTransferHelper>().EditReport(rows, "11 1111", "Bank", new DateTime(2025, 5, 20));
            ReportDesignTool.DesignerShown -= shown;

            var data = (List<RepSummaryBankTransferData>)designed.DataSource;
            // Numbering follows the order in which contractors first appear, not
            // ContractorPosition. Beta (position 2) gets transfer 1 for both FZ 1 and FZ 3, and
            // Alfa (position 1) gets transfer 2.
            Assert.Equal(new[] { ("Beta", 1, 100m, "FZ 1"), ("Beta", 1, 20m, "FZ 3"), ("Alfa", 2, 50m, "FZ 2") }, data.Select(d => (d.ContractorName, d.NoBankTransfer, d.Amount, d.DocumentNumber)));
            Assert.All(data, d => Assert.Equal(("11 1111", "Bank"), (d.SourceBankAccount, d.BankName)));
            Assert.NotNull(designed.Bands[BandKind.ReportHeader].Controls["lblCompanyName"]);
            Assert.Contains(Printed(designed), l => l == "2");
        }
    }
}
