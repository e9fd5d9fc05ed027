/*
 * Tests the turnovers card index, the turnovers per month card index and their top plug-ins, plus
 * the tree layout manager and the tree row's ancestor check. Each window receives XML parameters
 * through its form's "Update", and only the card index or plug-in whose UniqueId equals the uid in
 * them reacts. Choosing a currency on a top plug-in writes it as EXTCurrency into that window's
 * parameters and republishes a UniqueFilterAppliedEvent for the window. Parameters built from
 * records or turnovers carry their currency over, and the plug-in shows it once the filter event
 * for it is published.
 */
using System.Linq;
using System.Xml.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Events;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.CardIndex
{
    /// <summary>
    /// The turnovers and turnovers per month card indexes and the turnovers top plug-in.
    /// </summary>
    public class TurnoversCardIndexTests
    {
        private readonly IContainerProvider host = TestHost.Start();

        /// <summary>
        /// Passes the form name to TestHost.TurnoverParameters; callers give the same name to
        /// Execute.
        /// </summary>
        private static string Parameters(string form, string uid, string account = "201") => TestHost.TurnoverParameters(form, uid, account);

        [Fact]
        public void TheTurnoversAndPerMonthCardIndexesReloadWithTheirWindowsFilter()
        {
            var turnovers = this.host.Attach(this.host.Resolve<AccountingTurnoversCardIndexViewModel>());
            turnovers.UniqueId = "T1";
            var perMonth = this.host.Attach(this.host.Resolve<AccountingTurnoversPerMonthCardIndexViewModel>());
            perMonth.UniqueId = "M1";

            this.host.Execute("AccountingTurnoverParameters", "Update", Parameters("AccountingTurnoverParameters", "T2"));
            // Parameters for T2 leave the T1 window without a filter.
            Assert.Null(turnovers.CurrentFilter);

            this.host.Execute("AccountingTurnoverParameters", "Update", Parameters("AccountingTurnoverParameters", "T1"));
            Assert.NotNull(turnovers.CurrentFilter);
            Assert.Equal(turnovers.CurrentFilter, ((CardIndexQueryableSource)turnovers.Source).FilterString);

            // The per-month window has its own form, and after its Update the window's source
            // carries the filter the view model keeps.
            this.host.Execute("AccountingTurnoverPerMonthParameters", "Update", Parameters("AccountingTurnoverPerMonthParameters", "M1"));
            Assert.NotNull(perMonth.CurrentFilter);
            Assert.Equal(perMonth.CurrentFilter, ((CardIndexQueryableSource)perMonth.Source).FilterString);
        }

        [Fact]
        public void TheTurnoversCardIndexShowsTheTurnoversOfItsWindowsAccounts()
        {
            var cardIndex = this.host.Attach(this.host.Resolve<AccountingTurnoversCardIndexViewModel>());
            cardIndex.UniqueId = "T1";

            // The tree holds 201 and its analytical accounts: 201 sums both, 100 + 70 = 170 debit
            // and 30 credit with BO 10 and 4; the year-to-date amounts add BO, 170 + 10 = 180 and
            // 30 + 4 = 34, which leaves a 146 debit balance.
            this.host.Execute("AccountingTurnoverParameters", "Update", Parameters("AccountingTurnoverParameters", "T1"));

            // 201-1: BO 10 Wn, styczeń 100 Wn, luty 30 Ma; 201-2: BO 4 Ma, luty 50 Wn, marzec 20 Wn (zapis z bufora pominięty); obroty narastająco z BO
            Assert.Equal(new[] { ("201", 170m, 30m, 10m, 4m, 180m, 34m, 146m, 0m), ("201-1", 100m, 30m, 10m, 0m, 110m, 30m, 80m, 0m), ("201-2", 70m, 0m, 0m, 4m, 70m, 4m, 66m, 0m) },
                TestHost.Rows<AccountingTurnoversTreeRow>(cardIndex).Select(r => (r.Account, r.DebitAmount, r.CreditAmount, r.DebitOpeningBalance, r.CreditOpeningBalance,
                    r.DebitAmountYTD, r.CreditAmountYTD, r.DebitBalance, r.CreditBalance)));
        }

        [Fact]
        public void ThePerMonthCardIndexShowsTheMonthsOfItsWindowsAccount()
        {
            var cardIndex = this.host.Attach(this.host.Resolve<AccountingTurnoversPerMonthCardIndexViewModel>());
            cardIndex.UniqueId = "M1";

            this.host.Execute("AccountingTurnoverPerMonthParameters", "Update", Parameters("AccountingTurnoverPerMonthParameters", "M1"));

            // 201 z analitykami: BO 10 Wn i 4 Ma; styczeń 100 Wn, luty 50 Wn i 30 Ma, marzec 20 Wn (zapis z bufora pominięty)
            var rows = TestHost.Rows<AccountingTurnoversPerMonthCardIndexDTO>(cardIndex);
            // The year-to-date amounts keep adding to BO: January 10 + 100 = 110 debit against 4
            // credit, balance 106; February 110 + 50 = 160 against 4 + 30 = 34, balance 126; March
            // 180 against 34, balance 146.
            Assert.Equal(new[] { (1, 1, 100m, 0m, 110m, 4m, 106m, 0m), (2, 2, 50m, 30m, 160m, 34m, 126m, 0m), (3, 3, 20m, 0m, 180m, 34m, 146m, 0m) },
                rows.Select(r => (r.Id, r.Period.Month, r.DebitAmount, r.CreditAmount, r.DebitAmountYTD, r.CreditAmountYTD, r.DebitBalance, r.CreditBalance)));
            // Every month row repeats the same opening balances.
            Assert.All(rows, r => Assert.Equal((10m, 4m), (r.DebitOpeningBalance, r.CreditOpeningBalance)));

            // The clipboard copies these rows in the grid's order (credit, then id descending), read with the window's parameters.
            var copier = new AccountingTurnoversPerMonthClipBoardCopier(cardIndex, cardIndex.Source, this.host.Resolve<IAccountingTurnoversPerMonthCardIndexRepository>(), 100);
            // Sorting by CreditAmount ascending, then Id descending, puts March and January (no
            // credit) before February (30 credit), which gives ids 3, 1, 2.
            string text = copier.GetText(new RawDataUseParameters { Columns = new[] { "Id", "DebitAmount" }, ColumnsToSort = new[] { "CreditAmount", "Id" }, ColumnsSortedDescending = new[] { "Id" } });
            // The trailing empty string makes the text end with a newline after the last row.
            Assert.Equal(string.Join(System.Environment.NewLine, "Id\tDebitAmount", "3\t20", "1\t100", "2\t50", string.Empty), text);
            var expected = this.host.Resolve<IAccountingTurnoversPerMonthCardIndexFilterManager>().GetQueryParametersFor(cardIndex);
            // The source's parameters are the filter manager's pairs for this window, in the same
            // order, with "@" before each name.
            Assert.Equal(expected.Select(p => "@" + p.Item1 + "=" + p.Item2), ((CardIndexQueryableSource)cardIndex.Source).Parameters.Select(p => p.ParameterName + "=" + p.Value));
        }

        [Fact]
        public void TheTopPluginShowsTheParametersAndRepublishesTheFilterForACurrency()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingTurnoversTreeRow, AccountingTurnoversCardIndexTopPluginViewModel>());
            plugin.UniqueId = "T1";
            // AreParametersSet stays false until the parameters dialog is opened.
            Assert.False(plugin.AreParametersSet);

            plugin.OpenParametersDialogCommand.Execute(null);
            var popup = (PopupUIService)this.host.Resolve<IPopupUIService>();
            Assert.Equal("T1", XDocument.Parse(popup.LastArgs.InitialData).Root.Element("Uid").Value);
            Assert.True(plugin.AreParametersSet);

            this.host.Execute("AccountingTurnoverParameters", "Update", Parameters("AccountingTurnoverParameters", "T1", "201;202"));
            // Two accounts show as given, separated by a semicolon; BO in turnovers shows "tak"
            // and off-balance accounts show "nie".
            Assert.Equal(("Aktywne", "201;202", "tak", "nie"), (plugin.AccountKind, plugin.ActualAccountText, plugin.ActualIncludeBOInTurnoversValue, plugin.ActualIncludeOffBalanceAccounts));

            var modes = this.host.Published<BalancesDisplayModeChangedEvent>();
            plugin.SelectedBalanceDisplayMode = BalanceDisplayMode.OneSided;
            // Changing the balance display mode publishes one event that names window T1 and the
            // new mode.
            Assert.Equal(("T1", BalanceDisplayMode.OneSided), (modes.Single().UniqueId, modes.Single().DisplayMode));

            var filters = this.host.Published<UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>>();
            plugin.AccountingTurnoversCurrency = plugin.AllCurrencies.Single(c => c.Shortcut == "EUR");
            var manager = this.host.Resolve<IAccountingTurnoversCardIndexFilterManager>();
            // Choosing EUR writes it as EXTCurrency into the window's parameters and republishes
            // exactly one filter for T1, which still starts with the year condition.
            Assert.Equal("EUR", XDocument.Parse(manager.GetParametersFor(plugin)).Root.Element("EXTCurrency").Value);
            Assert.StartsWith("YearId = 2 AND ", filters.Single().FilterString);
            Assert.Equal("T1", filters.Single().UniqueId);
        }

        [Fact]
        public void TheTopPluginOpenedFromRecordsPreselectsTheirCurrency()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingTurnoversTreeRow, AccountingTurnoversCardIndexTopPluginViewModel>());
            plugin.UniqueId = "T3";
            var manager = this.host.Resolve<IAccountingTurnoversCardIndexFilterManager>();
            // The records parameters name account 201-2, February to March, no buffer and EUR; the
            // manager builds the T3 window's turnovers parameters from them.
            manager.CreateParametersFromRecordsFor(plugin, XDocument.Parse("<AccountingRecordParameters><Account>201-2</Account><PeriodFrom>2025-02-01</PeriodFrom>" +
                "<PeriodTo>2025-03-31</PeriodTo><Buffer>false</Buffer><EXTCurrency>EUR</EXTCurrency></AccountingRecordParameters>"));

            this.host.Publish(new UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>(plugin, manager.CreateFilterStringFor(plugin)));

            // Once the filter event for the plug-in has been published, its currency reads EUR
            // from those parameters.
            Assert.Equal("EUR", plugin.AccountingTurnoversCurrency.Shortcut);
        }

        [Fact]
        public void ThePerMonthTopPluginKeepsTheWindowsFilterForACurrency()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingTurnoversPerMonthCardIndexDTO, AccountingTurnoversPerMonthCardIndexTopPluginViewModel>());
            plugin.UniqueId = "M1";
            plugin.OpenParametersDialogCommand.Execute(null);
            // The per-month form also receives the window uid in its initial XML.
            Assert.Equal("M1", XDocument.Parse(((PopupUIService)this.host.Resolve<IPopupUIService>()).LastArgs.InitialData).Root.Element("Uid").Value);

            this.host.Execute("AccountingTurnoverPerMonthParameters", "Update", Parameters("AccountingTurnoverPerMonthParameters", "M1", "201-1"));
            Assert.Equal(("201-1", "tak"), (plugin.ActualAccountText, plugin.ActualIncludeBOInTurnoversValue));

            var filters = this.host.Published<UniqueFilterAppliedEvent<AccountingTurnoversPerMonthCardIndexDTO>>();
            plugin.AccountingTurnoversCurrency = plugin.AllCurrencies.Single(c => c.Shortcut == "USD");
            var manager = this.host.Resolve<IAccountingTurnoversPerMonthCardIndexFilterManager>();
            Assert.Equal("USD", XDocument.Parse(manager.GetParametersFor(plugin)).Root.Element("EXTCurrency").Value);
            // As in the turnovers window, choosing USD writes EXTCurrency, and the republished
            // filter keeps the year condition.
            Assert.StartsWith("YearId = 2 AND ", filters.Single().FilterString);
        }

        [Fact]
        public void ThePerMonthTopPluginOpenedFromTurnoversPreselectsTheirCurrency()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountingTurnoversPerMonthCardIndexDTO, AccountingTurnoversPerMonthCardIndexTopPluginViewModel>());
            plugin.UniqueId = "M3";
            // The USD element is inserted right after the closing Buffer tag of the turnovers XML;
            // if "</Buffer>" were absent, Replace would change nothing and the currency check
            // would fail.
            string turnovers = Parameters("AccountingTurnoverParameters", "T3").Replace("</Buffer>", "</Buffer><EXTCurrency>USD</EXTCurrency>");
            this.host.Execute("AccountingTurnoverParameters", "Update", turnovers);
            var manager = this.host.Resolve<IAccountingTurnoversPerMonthCardIndexFilterManager>();
            // The per-month parameters for M3 are built from the T3 turnovers XML and account 201.
            manager.CreateParametersFromTurnoversFor(plugin, XDocument.Parse(turnovers), "201");

            this.host.Publish(new UniqueFilterAppliedEvent<AccountingTurnoversPerMonthCardIndexDTO>(plugin, manager.CreateFilterStringFor(plugin)));

            Assert.Equal("USD", plugin.AccountingTurnoversCurrency.Shortcut);
        }

        [Fact]
        public void TheTreeLayoutManagerStoresTheLayoutWithTheRowIndent()
        {
            // All seven constructor arguments are null; only UseRowIndent matters to the stored
            // layouts here.
            var manager = new TreeViewLayoutManagerViewModel(null, null, null, null, null, null, null) { UseRowIndent = true };
            const string layout = "<XtraSerializer><property name=\"View\"><property name=\"UseRowIndent\">False</property></property></XtraSerializer>";

            manager.AddGridLayout("Drzewo", layout);
            manager.AddGridLayout("Inne", "<XtraSerializer><property name=\"View\" /></XtraSerializer>");

            // The layout stored under "Drzewo" had UseRowIndent False and is kept with True, the
            // manager's setting.
            Assert.Equal("True", XDocument.Parse(manager.GridLayouts["Drzewo"]).Descendants("property").Single(p => (string)p.Attribute("name") == "UseRowIndent").Value);
            // A layout that has no such property gets exactly one UseRowIndent property added.
            Assert.Single(XDocument.Parse(manager.GridLayouts["Inne"]).Descendants("property"), p => (string)p.Attribute("name") == "UseRowIndent");
        }

        [Fact]
        public void ANodeIsAnAncestorWhenItsFilledSegmentsMatch()
        {
            // The node has segments 201, 1 and 3; a candidate counts as an ancestor when each of
            // its set segments equals the node's segment.
            var node = new AccountingTurnoversTreeRow { Sort0 = 201, Sort1 = 1, Sort2 = 3 };

            Assert.True(node.IsMyAncestor(new AccountingTurnoversTreeRow { Sort0 = 201, Sort1 = 1 }));
            Assert.True(node.IsMyAncestor(new AccountingTurnoversTreeRow { Sort0 = 201 }));
            // A differing second segment, or a differing first segment, means the candidate is not
            // an ancestor.
            Assert.False(node.IsMyAncestor(new AccountingTurnoversTreeRow { Sort0 = 201, Sort1 = 2 }));
            Assert.False(node.IsMyAncestor(new AccountingTurnoversTreeRow { Sort0 = 202 }));
        }
    }
}
