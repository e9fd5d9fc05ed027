/*
 * Checks the accounting turnovers tree against a test host whose data adds an off-balance account
 * and an account name. Load() wires the view model and its top plug-in the way the view does: the
 * tree gets the id "TREE" and the plug-in as TopPlugin, and both are attached. It then opens the
 * plug-in's form and executes a form update for a two-month period, addressed by the plug-in's id.
 * The tree's events are recorded in order in a shared list. Further tests read child positions
 * through the repository, total nodes with TreeAccountingTurnoversAggregate and check the expand
 * conditions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoMapper;
using DevExpress.Xpf.Grid;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Sage.PL.FK.Api.ViewLayer.Views;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Tree
{
    /// <summary>
    /// The turnovers tree: its view model, the tree repository, the totals and the expand conditions.
    /// </summary>
    public class TurnoversTreeTests
    {
        /// <summary>
        /// A new host is built for each test instance, so the data changes made in Data() do not
        /// leak between tests.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(Data());
        /// <summary>
        /// Records the tree's events in the order they are raised.
        /// </summary>
        private readonly List<string> events = new List<string>();
        private AccountingTurnoversTreeViewModel tree;
        private AccountingTurnoversCardIndexTopPluginViewModel plugin;

        /// <summary>
        /// The test company, with 401 off the balance sheet and a name for 201.
        /// </summary>
        private static Sage.PL.FK.Api.BusinessLayer.Repositories.CompanyData Data()
        {
            var data = TestHost.Data();
            // Marks 401 as off the balance sheet, so the form's off-balance flag decides whether
            // it appears.
            data.OffBalanceAccounts.Add("401");
            data.AccountNames["201"] = "Rozrachunki z odbiorcami";
            return data;
        }

        /// <summary>
        /// Opens the tree as its view does (the view model with the tree's id and its top plug-in),
        /// then updates the turnovers form that the plug-in opens and waits for the rows.
        /// </summary>
        private List<AccountingTurnoversTreeRow> Load(string account = "201;401", bool offBalanceAccounts = true)
        {
            this.plugin = this.host.Plugin<AccountingTurnoversTreeRow, AccountingTurnoversCardIndexTopPluginViewModel>();
            this.tree = (AccountingTurnoversTreeViewModel)this.host.Resolve<IAccountingTurnoversTreeViewModel>();
            // The plug-in ends up with this same id after attaching, and the form update and the
            // window parameters are keyed by it.
            this.tree.UniqueId = "TREE";
            this.tree.TopPlugin = this.plugin;
            this.tree.DataLoadingStarted += (s, e) => this.events.Add("started");
            this.tree.TreeListDataChanged += (s, e) => this.events.Add("data");
            this.tree.DataLoadingCompleted += (s, e) => this.events.Add("completed");
            this.tree.BalancesChanged += (s, e) => this.events.Add("balances");
            this.host.Attach(this.tree);
            this.host.Attach(this.plugin);

            // The form is opened before the update, and the update is addressed to the plug-in's
            // UniqueId.
            this.plugin.OpenParametersDialogCommand.Execute(null);
            this.host.Execute("AccountingTurnoverParameters", "Update",
                TestHost.TurnoverParameters("AccountingTurnoverParameters", this.plugin.UniqueId, account, "2025-02", "2025-03", offBalanceAccounts: offBalanceAccounts));
            // Unlike the markers tree helper, this waits only for the first non-null row list.
            return TestHost.Eventually(() => this.tree.TreeListData, rows => rows != null);
        }

        [Fact]
        public void TheFormsFilterLoadsTheTreeWithTheAccountsTurnoversAndBalances()
        {
            var rows = this.Load();

            Assert.Equal(new[] { "201", "401" }, rows.Select(r => r.Account));
            var account = rows[0];
            // 201-1: BO 10 Wn, styczeń 100 Wn, luty 30 Ma; 201-2: BO 4 Ma, luty 50 Wn, marzec 20 Wn (zapis z bufora pominięty)
            Assert.Equal((70m, 30m), (account.DebitAmount, account.CreditAmount));
            // The period gives debit 50 + 20 = 70 and credit 30. Year-to-date includes the opening
            // balance: debit 10 + 100 + 50 + 20 = 180 and credit 4 + 30 = 34. The two-sided
            // balance is then 146 debit and 0 credit.
            Assert.Equal((10m, 4m, 180m, 34m, 146m, 0m), (account.DebitOpeningBalance, account.CreditOpeningBalance, account.DebitAmountYTD, account.CreditAmountYTD, account.DebitBalance, account.CreditBalance));
            Assert.False(account.LastLevel);
            Assert.Equal("TREE", this.plugin.UniqueId);
            // The window parameters stored under the tree's id have the kind "Aktywne".
            Assert.Equal("Aktywne", this.host.Resolve<IAccountingTurnoversTreeCardIndexRepository>().GetCurrentWindowParams(new Sage.PL.App.Interfaces.UniqueElement("TREE")).Kind.Value);
            // One load raises started, data and completed, in that order.
            Assert.Equal(new[] { "started", "data", "completed" }, TestHost.Eventually(() => this.events.ToArray(), e => e.Length == 3));
        }

        [Fact]
        public void OffBalanceAccountsStayOutUnlessTheWindowAsksForThem()
        {
            // Without the off-balance flag, 401 drops out and 201 carries its configured name.
            var rows = this.Load(offBalanceAccounts: false);

            Assert.Equal(new[] { ("201", "Rozrachunki z odbiorcami") }, rows.Select(r => (r.Account, r.AccountName)));
        }

        [Fact]
        public void AFilterAppliedWhileTheTreeLoadsIsLoadedWhenTheLoadEnds()
        {
            this.Load();
            // Builds the form update for the tree's id with only the account mask changing.
            string Filter(string account) => TestHost.TurnoverParameters("AccountingTurnoverParameters", "TREE", account, "2025-02", "2025-03", offBalanceAccounts: true);
            int loads = 0;
            // The next filter arrives while the load still runs: the tree's own Task.Run gets a moment to hand it over
            this.tree.DataLoadingCompleted += (s, e) =>
            {
                // Only the first completion sends the 401 filter and holds the handler for 300 ms,
                // so the 401 load does not trigger another update.
                if (++loads == 1)
                {
                    this.host.Execute("AccountingTurnoverParameters", "Update", Filter("401"));
                    Thread.Sleep(300);
                }
            };

            this.host.Execute("AccountingTurnoverParameters", "Update", Filter("201"));

            Assert.Equal(new[] { "401" }, TestHost.Eventually(() => this.tree.TreeListData.Select(r => r.Account).ToArray(), a => a.SequenceEqual(new[] { "401" })));
        }

        [Fact]
        public void TheBalanceModeSwitchesTheRowsBetweenOneAndTwoSidedBalances()
        {
            var account = this.Load()[0];

            // One-sided mode nets the opening 10 Wn and 4 Ma into 6 Wn. Year-to-date then becomes
            // 180 − 10 + 6 = 176 and 34 − 4 = 30. The row loaded before the switch is changed in
            // place.
            this.plugin.SelectedBalanceDisplayMode = BalanceDisplayMode.OneSided;

            Assert.Equal((6m, 0m, 176m, 30m), (account.DebitOpeningBalance, account.CreditOpeningBalance, account.DebitAmountYTD, account.CreditAmountYTD));
            Assert.Equal("balances", this.events.Last());
        }

        [Fact]
        public void TheBalanceModeMayChangeBeforeTheTreesFirstLoad()
        {
            // Built without Load(), so no form update has run and the tree has no rows yet.
            var plugin = this.host.Plugin<AccountingTurnoversTreeRow, AccountingTurnoversCardIndexTopPluginViewModel>();
            var tree = (AccountingTurnoversTreeViewModel)this.host.Resolve<IAccountingTurnoversTreeViewModel>();
            tree.TopPlugin = plugin;
            this.host.Attach(tree);

            plugin.SelectedBalanceDisplayMode = BalanceDisplayMode.OneSided;

            // Changing the mode with no rows starts no load.
            Assert.Null(tree.TreeListData);
        }

        [Fact]
        public void ANodeExpandsToTheChildrenOfItsAccountWithNewIds()
        {
            var rows = this.Load();
            var repository = this.host.Resolve<IAccountingTurnoversTreeCardIndexRepository>();
            var mapper = this.host.Resolve<IFactory<IMapper>>().Get();

            // The row is mapped to the repository DTO before its children are read.
            var children = repository.ReadChildrenPositions(mapper.Map<AccountingTurnoversCardIndexDTO>(rows[0]), this.plugin, CancellationToken.None).Result.ToList();

            Assert.Equal(new[] { "201-1", "201-2" }, children.Select(c => c.Account));
            // 201-1 has one-sided balance 10 + 100 − 30 = 80 debit.
            Assert.Equal((80m, 0m), (children[0].DebitBalance_OneSided, children[0].CreditBalance_OneSided));
            Assert.True(children.All(c => c.LastLevel));
            // Child ids never collide with the ids of the already loaded rows.
            Assert.Empty(children.Select(c => c.Id).Intersect(rows.Select(r => r.Id)));
            // The off-balance account 401 has no child positions.
            Assert.Empty(repository.ReadChildrenPositions(mapper.Map<AccountingTurnoversCardIndexDTO>(rows[1]), this.plugin, CancellationToken.None).Result);
        }

        [Fact]
        public void TheTotalsCountARowOnlyWhenNoCountedAncestorCoversIt()
        {
            var rows = this.Load();
            var mapper = this.host.Resolve<IFactory<IMapper>>().Get();
            var children = this.host.Resolve<IAccountingTurnoversTreeCardIndexRepository>()
                .ReadChildrenPositions(mapper.Map<AccountingTurnoversCardIndexDTO>(rows[0]), this.plugin, CancellationToken.None).Result
                .Select(mapper.Map<AccountingTurnoversTreeRow>).ToList();
            // The 201-2 child node hangs under the 201 node, and 401 is a separate root.
            var account = new TreeListNode(rows[0]);
            var child = new TreeListNode(children[1]) { ParentNode = account };
            var aggregate = new TreeAccountingTurnoversAggregate();

            Assert.True(aggregate.Arrange(new[] { child, account, new TreeListNode(rows[1]) }));
            // The child's own debit of 50 + 20 = 70 is not added to the 70 of its counted parent
            // 201, so debit stays 70 and credit 30.
            Assert.Equal((3m, 70m, 30m), (aggregate.CalculateSummary("Account", false), aggregate.CalculateSummary("DebitAmount", false), aggregate.CalculateSummary("CreditAmount", false)));
            Assert.Equal(0m, aggregate.CalculateSummary("DebitAmount", true));

            // With its parent gone, the child alone is counted and gives its own 70.
            aggregate.Arrange(new[] { child });
            Assert.Equal(70m, aggregate.CalculateSummary("DebitAmount", false));
        }

        [Fact]
        public void TheExpandConditionsStopAtTheLevelAndAtDictionaries()
        {
            // A node one level below a root.
            var node = new TreeListNode { ParentNode = new TreeListNode() };
            var contractors = new AccountingTurnoversTreeRow { IsDictionary = 2 };
            var dictionary = new AccountingTurnoversTreeRow { IsDictionary = 1 };

            // ExpandToLevel(2) opens a dictionary row at this depth, while ExpandToLevel(1) does
            // not.
            Assert.Equal((true, false), (ExpandConditionActions.ExpandToLevel(2)(dictionary, node), ExpandConditionActions.ExpandToLevel(1)(dictionary, node)));
            // ExpandToDictionary stops at the dictionary row and opens an ordinary row.
            Assert.Equal((false, true), (ExpandConditionActions.ExpandToDictionary()(dictionary, node), ExpandConditionActions.ExpandToDictionary()(new AccountingTurnoversTreeRow(), node)));
            // ExpandWithoutContractors opens IsDictionary 1 and stops at contractors, IsDictionary
            // 2.
            Assert.Equal((true, false), (ExpandConditionActions.ExpandWithoutContractors()(dictionary, node), ExpandConditionActions.ExpandWithoutContractors()(contractors, node)));
        }
    }
}
