/*
 * Drives the accounting records card index, its top and bottom plug-ins and its clipboard copier
 * through a fresh host. Each window gets its parameters when the test executes the
 * "AccountingRecordParameters" form's "Update" with XML that names a window uid. A card index or
 * plug-in reacts only when that uid equals its own UniqueId, so every test sets UniqueId before
 * sending parameters. Summary values come either from a published column-total event or from a
 * selection raised on SelectedRows. Values that may still show the "Wczytywanie..." loading text
 * are read through TestHost.Eventually with a predicate that rejects that text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.CardIndex
{
    /// <summary>
    /// The accounting records card index, its top and bottom plug-ins and its clipboard copy.
    /// </summary>
    public class AccountingRecordsCardIndexTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test starts with its
        /// own host and its own data.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start();

        /// <summary>
        /// Records parameters default to account 201 with the buffer on, financial result and BO
        /// components off, and offset accounts on; the top plug-in test reads the last two back as
        /// "nie" and "tak".
        /// </summary>
        private static string Parameters(string uid, string account = "201", bool buffer = true) =>
            TestHost.RecordParameters(uid, account, buffer, financialResult: false, componentsBO: false, offsetAccounts: true);

        [Fact]
        public void TheCardIndexReloadsWithTheFilterOfItsOwnWindowOnly()
        {
            var viewModel = this.host.Attach(this.host.Resolve<AccountingRecordsCardIndexViewModel>());
            viewModel.UniqueId = "W1";
            var source = (CardIndexQueryableSource)viewModel.Source;
            int reloads = 0;
            // Counting reloads shows whether a parameters update reached this window's source.
            source.Reloaded += (s, e) => reloads++;

            // Parameters for another window uid must leave this window untouched, so no reload
            // happens.
            this.host.Execute("AccountingRecordParameters", "Update", Parameters("W2"));
            Assert.Equal(0, reloads);

            this.host.Execute("AccountingRecordParameters", "Update", Parameters("W1"));
            Assert.Equal(1, reloads);
            // The window's filter starts with the year condition, year id 2 in the test data, and
            // the source reloads with the same filter string the view model keeps.
            Assert.StartsWith("YearId = 2 AND ", viewModel.CurrentFilter);
            Assert.Equal(viewModel.CurrentFilter, source.FilterString);

            // While a column filter popup is open, other filter changes are dropped; the window's filter still applies.
            viewModel.IsFilterChanging = true;
            viewModel.OnFilterStringChanged("[Account] = '201-1'");
            Assert.Equal(1, reloads);
            // The parameters form still gets through while IsFilterChanging is set: the account
            // changes to 201-1 and the source reloads a second time.
            this.host.Execute("AccountingRecordParameters", "Update", Parameters("W1", "201-1"));
            Assert.Equal(2, reloads);
        }

        [Fact]
        public void TheTopPluginShowsTheWindowsParametersAndOpensTheirForm()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingRecordsCardIndexDTO, AccountingRecordsCardIndexTopPluginViewModel>());
            plugin.UniqueId = "W1";
            // Before any parameters arrive for its window, the plug-in shows an empty account
            // text.
            Assert.Equal(string.Empty, plugin.ActualAccountText);

            // Opening the form passes the window uid inside the initial XML, and the form gets the
            // data operations service registered for "/AccountingRecordParameters", compared here
            // by type.
            plugin.OpenParametersDialogCommand.Execute(null);

            var popup = (PopupUIService)this.host.Resolve<IPopupUIService>();
            Assert.Equal("W1", XDocument.Parse(popup.LastArgs.InitialData).Root.Element("Uid").Value);
            Assert.Same(popup.LastArgs.DataOperationsService.GetType(), this.host.Resolve<IDataOperationsService>("/AccountingRecordParameters").GetType());

            // Ten "201-1" joined by semicolons make 59 characters, so the plug-in shows the first
            // 40 and appends "[...]".
            string account = string.Join(";", Enumerable.Repeat("201-1", 10));
            this.host.Execute("AccountingRecordParameters", "Update", Parameters("W1", account));
            Assert.Equal(account.Substring(0, 40) + "[...]", plugin.ActualAccountText);
            // The period text keeps a trailing space after "z buforem", because the buffer is on
            // in these parameters.
            Assert.Equal("od 01-01-2025 do 31-03-2025 z buforem ", plugin.ActualPeriodValue);
            Assert.Equal(("nie", "tak", "nie"), (plugin.ComponentsBOValue, plugin.OffsetAccountsValue, plugin.RecordFeaturesValue));
            // The parameters name no currency, so the plug-in shows the "Wszystkie" choice.
            Assert.Equal("Wszystkie", plugin.AccountingRecordsCurrency.Shortcut);
        }

        [Fact]
        public void TheBottomPluginSumsAllRowsAndTheSelectedRowsPerCurrency()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingRecordsCardIndexDTO, AccountingRecordsCardIndexBottomPluginViewModel>());
            plugin.IgnoreRefreshing = false;
            var grid = new SelectedRows { Ids = { 1, 2 } };
            plugin.SelectionViewModel = grid;

            // The event carries the window uid and the grid's totals; TotalRowsCount becomes the
            // count 5, and the amounts are shown formatted with "N".
            this.host.Publish(
                new UniqueColumnTotalSummaryChangedEvent<AccountingRecordsCardIndexDTO>("W1", new Dictionary<string, decimal>
                {
                    { "DebitAmount", 170m }, { "CreditAmount", 38m }, { "CurrencyDebitAmount", 0m }, { "CurrencyCreditAmount", 0m }, { "TotalRowsCount", 5m }
                }));
            Assert.Equal((170m.ToString("N"), 38m.ToString("N"), 5), (plugin.SumAllDebitAmount, plugin.SumAllCreditAmount, plugin.AllCount));
            // The all-rows balance nets the totals: 170 debit less 38 credit leaves 132 on the
            // debit side and "0,00" on the credit side.
            Assert.Equal((132m.ToString("N"), "0,00"), TestHost.Eventually(() => (plugin.BalanceAllDebitAmount, plugin.BalanceAllCreditAmount), v => !v.ToString().Contains("Wczytywanie...")));

            // Two złoty records: their sums and the debit balance; one currency, so the currency amounts add up.
            grid.Raise(SelectionStatus.RowsSelected);
            // Records 1 and 2 add up to 100 debit and 30 credit, which gives a debit balance of
            // 70.
            Assert.Equal((70m.ToString("N"), 100m.ToString("N"), 30m.ToString("N")), TestHost.Eventually(() => (plugin.BalanceSelectedDebit, plugin.SumSelectedDebitAmount, plugin.SumSelectedCreditAmount), v => !v.ToString().Contains("Wczytywanie...")));

            // Records in two currencies: the currency amounts cannot be added and show zero.
            grid.Ids.Clear();
            grid.Ids.AddRange(new[] { 3, 4, 5 });
            // A change notice for "zapisy" makes the plug-in read the selection again; the
            // predicate waits until the balance has moved off the earlier 70.
            this.host.Resolve<BasUpdateSubscription>().Notify("zapisy");
            Assert.Equal((62m.ToString("N"), "0,00"), TestHost.Eventually(() => (plugin.BalanceSelectedDebit, plugin.SumSelectedCurrencyDebitAmount), v => v.BalanceSelectedDebit != 70m.ToString("N") && !v.ToString().Contains("Wczytywanie...")));

            // For the RowSelected status the test expects zero sums and a zero balance, although
            // three ids are still listed.
            grid.Raise(SelectionStatus.RowSelected);
            Assert.Equal(("0,00", "0,00"), TestHost.Eventually(() => (plugin.SumSelectedDebitAmount, plugin.BalanceSelectedDebit), v => v == ("0,00", "0,00")));
        }

        [Fact]
        public void TheCardIndexShowsTheRecordsOfItsWindowWhichThePluginAndClipboardGet()
        {
            var viewModel = this.host.Attach(this.host.Resolve<AccountingRecordsCardIndexViewModel>());
            viewModel.UniqueId = "W1";

            // Accounts 201-2 and 4*, without the buffer (record 5), to 31 March (record 6 is in April).
            this.host.Execute("AccountingRecordParameters", "Update", Parameters("W1", "201-2;4*", buffer: false));

            // Only records 3 and 4 remain among the window's rows.
            var rows = TestHost.Rows<AccountingRecordsCardIndexDTO>(viewModel);
            Assert.Equal(new[] { 3, 4 }, rows.Select(r => r.Id));
            var plugin = this.host.Plugin<AccountingRecordsCardIndexDTO, AccountingRecordsCardIndexBottomPluginViewModel>();
            var grid = new SelectedRows();
            grid.Ids.AddRange(rows.Select(r => r.Id));
            plugin.SelectionViewModel = grid;
            grid.Raise(SelectionStatus.AllSelected);
            // With all rows selected the plug-in sums exactly these two: 70 debit, no credit, a 70
            // debit balance and 17 in currency debit.
            Assert.Equal((70m.ToString("N"), 70m.ToString("N"), 0m.ToString("N"), 17m.ToString("N")), TestHost.Eventually(() => (plugin.BalanceSelectedDebit, plugin.SumSelectedDebitAmount, plugin.SumSelectedCreditAmount, plugin.SumSelectedCurrencyDebitAmount), v => !v.ToString().Contains("Wczytywanie...")));

            // The copier reads through the card index repository using the view model's source, so
            // its rows follow the same window parameters.
            var copier = new AccountingRecordsClipboardCopier(viewModel, viewModel.Source, this.host.Resolve<IAccountingRecordsCardIndexRepository>(), 100);
            string text = copier.GetText(new RawDataUseParameters { Columns = new[] { "Id", "Currency" }, ColumnsToSort = new[] { "Id" }, ColumnsSortedDescending = new[] { "Id" } });
            // Sorting by Id descending puts record 4 before record 3; the expected text uses the
            // platform newline, with one after every row including the last.
            Assert.Equal("Id\tCurrency\r\n4\tEUR\r\n3\tEUR\r\n".Replace("\r\n", System.Environment.NewLine), text);
            var parameters = ((CardIndexQueryableSource)viewModel.Source).Parameters.ToDictionary(p => p.ParameterName, p => p.Value);
            // The source's query parameters mirror the window: its uid, offset accounts on as 1
            // and record features off as 0.
            Assert.Equal(("W1", 1, 0), (parameters["@uniqueId"], parameters["@showOffsetAccounts"], parameters["@showRecordFeatures"]));
        }
    }
}
