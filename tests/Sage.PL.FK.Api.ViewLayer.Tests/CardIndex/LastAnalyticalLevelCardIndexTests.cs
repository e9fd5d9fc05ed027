/*
 * Tests the turnovers on the last analytical level card index and its top and bottom plug-ins.
 * Each window is fed through the Form's "Update" with XML that carries its uid, for February and
 * March 2025, without the buffer and with BO. The card index and the top plug-in follow only
 * parameters for their own uid. The bottom plug-in sums either a published column-total event or
 * the rows the repository reads for a subquery over the selected ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.CardIndex
{
    /// <summary>
    /// The turnovers on the last analytical level card index and its plug-ins.
    /// </summary>
    public class LastAnalyticalLevelCardIndexTests
    {
        /// <summary>
        /// The form under which parameters are executed and which the top plug-in opens.
        /// </summary>
        private const string Form = "AccountingTurnoversLastAnalyticalLevelParameters";

        private readonly IContainerProvider host = TestHost.Start();

        /// <summary>
        /// The period runs from February to March 2025; with the buffer off the buffered record is
        /// left out, and includeBO adds the opening balances to the accumulated amounts.
        /// </summary>
        private static string Parameters(string uid, string account = "201", bool buffer = false, bool includeBO = true) =>
            TestHost.TurnoverParameters(Form, uid, account, "2025-02", "2025-03", buffer: buffer, includeBO: includeBO);

        [Fact]
        public void TheCardIndexShowsTheRowsOfItsOwnWindow()
        {
            var viewModel = this.host.Attach(this.host.Resolve<AccountingTurnoversLastAnalyticalLevelCardIndexViewModel>());
            viewModel.UniqueId = "L1";

            this.host.Execute(Form, "Update", Parameters("L2"));
            // Parameters for L2 leave the L1 window without a filter.
            Assert.Null(viewModel.CurrentFilter);

            this.host.Execute(Form, "Update", Parameters("L1"));
            Assert.StartsWith("YearId = 2 AND ", viewModel.CurrentFilter);
            Assert.Equal(viewModel.CurrentFilter, ((CardIndexQueryableSource)viewModel.Source).FilterString);

            // The window's rows: 201's last-level accounts, their February and March turnovers without the buffered record.
            var rows = TestHost.Rows<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>(viewModel).Select(r => (r.Id, r.Account, r.DebitAmount, r.CreditAmount));
            // Only 201's last-level accounts appear: 201-1 has 30 credit in February, and 201-2
            // has 70 debit from February's 50 and March's 20.
            Assert.Equal(new[] { (1, "201-1", 0m, 30m), (2, "201-2", 70m, 0m) }, rows);
        }

        [Fact]
        public void TheTopPluginShowsTheWindowsParametersAndOpensTheirForm()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingTurnoversLastAnalyticalLevelCardIndexDTO, AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginViewModel>());
            plugin.UniqueId = "L1";

            plugin.OpenParametersDialogCommand.Execute(null);

            var popup = (PopupUIService)this.host.Resolve<IPopupUIService>();
            Assert.Equal("L1", XDocument.Parse(popup.LastArgs.InitialData).Root.Element("Uid").Value);
            Assert.Equal("Aktywne", XDocument.Parse(popup.LastArgs.InitialData).Root.Element("Kind").Value);
            // No Update has been sent for L1, so the plug-in shows "-----" for the account and
            // "nie" for both flags.
            Assert.Equal("-----", plugin.ActualAccountText);
            Assert.Equal(("nie", "nie"), (plugin.ActualIncludeOffBalanceAccounts, plugin.ActualIncludeBOInTurnoversValue));
            // The period text then uses the same date at both ends, formatted with "Y", so it
            // follows the current culture's year-month pattern.
            Assert.Equal($"od {new DateTime(2025, 5, 1):Y} do {new DateTime(2025, 5, 1):Y} z buforem z kwotami wyksięgowanymi na konto \"Wynik Finansowy\"", plugin.ActualPeriodValue);
        }

        [Fact]
        public void TheBottomPluginSumsAllRowsAndReadsTheSelectedAccountsTurnovers()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingTurnoversLastAnalyticalLevelCardIndexDTO, AccountingTurnoversLastAnalyticalLevelCardIndexBottomPluginViewModel>());
            plugin.UniqueId = "L1";
            this.host.Execute(Form, "Update", Parameters("L1"));

            this.host.Publish(
                new UniqueColumnTotalSummaryChangedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>("L1", new Dictionary<string, decimal>
                {
                    { "DebitAmount", 70m }, { "CreditAmount", 30m }, { "TotalRowsCount", 2m }
                }));
            Assert.Equal((70m.ToString("N"), 30m.ToString("N"), 2), (plugin.SumAllDebitAmount, plugin.SumAllCreditAmount, plugin.AllCount));

            // Rows 1 and 2 are 201-1 and 201-2; turnovers of February and March, balances from the year's start with BO,
            // the buffered record left out.
            var repository = this.host.Resolve<IAccountingTurnoversLastAnalyticalLevelCardIndexRepository>();
            // The subquery limits the rows to ids 1 and 2; RequestOwner ties the read to the
            // plug-in and so to window L1.
            var rows = repository.ReadTurnoversLastAnalyticalLevelSummaryFor(new AccountingTurnoversLastAnalyticalLevelCardIndexRequest { Subquery = "SELECT Id FROM f(@uniqueId) WHERE Id IN (1,2)", RequestOwner = plugin });
            Assert.Equal(new[] { "201-1", "201-2" }, rows.Select(r => r.Account));
            // For 201-1: BO 10 debit plus January's 100 gives 110 accumulated debit; the period
            // holds February's 30 credit; and 110 − 30 leaves an 80 debit balance.
            Assert.Equal((10m, 0m, 0m, 30m, 110m, 30m, 80m, 0m), Values(rows[0]));
            // For 201-2: 70 debit in the period against BO 4 credit leaves a 70 − 4 = 66 debit
            // balance.
            Assert.Equal((0m, 4m, 70m, 0m, 70m, 4m, 66m, 0m), Values(rows[1]));

            var grid = new SelectedRows { Ids = { 1, 2 } };
            plugin.SelectionViewModel = grid;
            grid.Raise(SelectionStatus.RowsSelected);
            // Selecting both rows adds their balances, 80 + 66 = 146, and their turnovers, 70
            // debit and 30 credit.
            Assert.Equal((146m.ToString("N"), 70m.ToString("N"), 30m.ToString("N")), TestHost.Eventually(() => (plugin.BalanceSelectedDebitAmount, plugin.SumSelectedDebitAmount, plugin.SumSelectedCreditAmount), v => !v.ToString().Contains("Wczytywanie...")));

            grid.Raise(SelectionStatus.ExceptSelected);
            // For ExceptSelected the plug-in shows no selected sum.
            Assert.Equal("0,00", plugin.SumSelectedDebitAmount);
        }

        /// <summary>
        /// Packs a row's amounts in one order (BO, period turnovers, accumulated, balance), each as
        /// debit then credit, so that a whole row compares with one tuple.
        /// </summary>
        private static (decimal, decimal, decimal, decimal, decimal, decimal, decimal, decimal) Values(AccountingTurnoversLastAnalyticalLevelCardIndexDTO row) =>
            (row.BODebitAmount, row.BOCreditAmount, row.DebitAmount, row.CreditAmount, row.AccumulatedDebit, row.AccumulatedCredit, row.BalanceDebit, row.BalanceCredit);
    }
}
