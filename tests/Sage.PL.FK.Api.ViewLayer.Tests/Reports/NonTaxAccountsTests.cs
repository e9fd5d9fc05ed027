/*
 * Tests the non-tax accounts window view model for year 2, using company data with two saved
 * non-tax accounts and a logged-in user. Load reproduces the window's loading by hand. It reads
 * the saved accounts through the settings service, records them as the baseline through a private
 * method, and computes the totals. That baseline is what later decides IsDataChanged and which
 * accounts a save reports as added or deleted. Edits to the Accounts collection, kinds and flags
 * drive name, balance and validation lookups and the summary totals. Save, entries navigation and
 * close publish events, write history and store settings through the host's test doubles.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Events;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Reports
{
    /// <summary>
    /// The non-tax accounts window: loading, edits, kinds, refresh, save, entries and settings.
    /// </summary>
    public class NonTaxAccountsTests
    {
        /// <summary>
        /// History records keep only the part of this login after the backslash.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(Data(), new LoginService { CurrentUser = new User { Id = 7, Login = "FIRMA\\jan" } });

        /// <summary>
        /// Year 2025: 401 (cost, 401-1-1 debit 70) and 202 (profit, credit 40 and 10 posted to the financial result) are saved as non-tax accounts.
        /// </summary>
        internal static CompanyData Data()
        {
            var data = TestHost.Data();
            // Adds 010 to year 2's chart of accounts so the validation test can use it.
            data.AccountsPlan[2].Add("010");
            data.AccountNames = new System.Collections.Generic.Dictionary<string, string> { { "401", "Zużycie materiałów" }, { "202", "Rozrachunki" }, { "201-2", "Odbiorca B" } };
            data.AccountingRecords.Add(new AccountingRecordsCardIndexDTO { Id = 7, YearId = 2, Account = "202", PeriodDate = new DateTime(2025, 4, 10), CreditAmount = 40m, DocumentNumberText = "PK 7" });
            // The May record is counted into the financial result: 202's credit is 40 + 10 = 50
            // with financial results and 40 without.
            data.AccountingRecords.Add(new AccountingRecordsCardIndexDTO { Id = 8, YearId = 2, Account = "202", PeriodDate = new DateTime(2025, 5, 5), CreditAmount = 10m, IncludeFinancialResult = 1 });
            data.NonTaxAccounts[2] = new System.Collections.Generic.List<NonTaxAccountDTO> { new NonTaxAccountDTO { Account = "401", Kind = 1 }, new NonTaxAccountDTO { Account = "202", Kind = 2 } };
            return data;
        }

        /// <summary>
        /// The window with its saved accounts, read and kept as the baseline as its loading does (its dispatcher call does not run under Mono).
        /// </summary>
        internal static NonTaxAccountsParamsViewModel Load(IContainerProvider host)
        {
            var viewModel = host.Resolve<NonTaxAccountsParamsViewModel>();
            // Reads with the view model's own year, flags and period, as loading would.
            viewModel.Accounts.AddRange(host.Resolve<INonTaxAccountsSettingsService>().GetNonTaxAccounts(viewModel.YearId, viewModel.IncludeBuffer, viewModel.IncludeFinancialResults, viewModel.Accumulated, viewModel.PeriodDate, 7));
            // The baseline must be stored after the accounts are added and before any edit. The
            // call is found by name, so renaming the private method breaks it.
            typeof(NonTaxAccountsParamsViewModel).GetMethod("StoreInitialAccountsColection", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
            viewModel.CalculateSummaries();
            return viewModel;
        }

        /// <summary>
        /// Single throws if the account is missing or listed twice.
        /// </summary>
        private static NonTaxAccountDTO Row(NonTaxAccountsParamsViewModel viewModel, string account) => viewModel.Accounts.Single(a => a.Account == account);

        [Fact]
        public void TheAccountsAreLoadedWithNamesBalancesAndTotalsThatFollowTheKindFilter()
        {
            var viewModel = Load(this.host);

            Assert.Equal(("Zużycie materiałów", 70m, 0m), (Row(viewModel, "401").FullName, Row(viewModel, "401").DebitBalance, Row(viewModel, "401").CreditBalance));
            Assert.Equal(50m, Row(viewModel, "202").CreditBalance);
            // Totals with every kind shown: 401 adds 70 to costs and 202 adds 50 to profits.
            Assert.Equal((70m, 50m, 70m, 50m), (viewModel.AccountsSummary.DebitBalance, viewModel.AccountsSummary.CreditBalance, viewModel.AccountsSummary.Costs, viewModel.AccountsSummary.Profits));

            viewModel.CostAccountsVisible = true;
            // Changing the kind filter does not recompute the totals by itself, so
            // CalculateSummaries runs again; with only cost accounts shown, profits become 0.
            viewModel.CalculateSummaries();
            Assert.Equal((70m, 0m), (viewModel.AccountsSummary.Costs, viewModel.AccountsSummary.Profits));
        }

        [Fact]
        public void AnEditedAccountReadsItsNameBalanceAndKindAndAnEmptyOneIsRemoved()
        {
            var viewModel = Load(this.host);
            var row = new NonTaxAccountDTO();
            viewModel.Accounts.Add(row);

            // Setting the account fills in the name, the debit balance of 62, the cost kind and an
            // OK flag.
            row.Account = "201-2";
            Assert.Equal(("Odbiorca B", 62m, (int)AccountKind.AccountKindCost, AccountValidationFlag.AccountOk), (row.FullName, row.DebitBalance, row.Kind, row.ValidationFlag));

            // Clearing the account takes the row out of the collection.
            row.Account = "";
            Assert.DoesNotContain(row, viewModel.Accounts);
        }

        [Fact]
        public void TheValidationFlagsBlockTheSave()
        {
            var viewModel = Load(this.host);
            viewModel.Accounts.AddRange(new[] { new NonTaxAccountDTO { Account = "999", Kind = 1 }, new NonTaxAccountDTO { Account = "401-1-1", Kind = 1 }, new NonTaxAccountDTO { Account = "010", Kind = 2 } });
            Row(viewModel, "401").Kind = (int)AccountKind.AccountKindNone;

            viewModel.SetValidationFlags();

            // In row order: 401 has no kind, 202 is fine, and 999 has no settings id. 401-1-1 is a
            // sub-account of the listed 401, and 010 is flagged as profit with investing.
            Assert.Equal(
                new[] { AccountValidationFlag.AccountNoSettings, AccountValidationFlag.AccountOk, AccountValidationFlag.AccountNoSettingsId, AccountValidationFlag.AccountNotNeeded, AccountValidationFlag.AccountProfitWithInvesting },
                viewModel.Accounts.Select(a => a.ValidationFlag).ToArray());
            Assert.False(viewModel.IsNoErrors);
            // Validate throws for the unknown account 999.
            Assert.Throws<InvalidOperationException>(() => Row(viewModel, "999").Validate());
        }

        [Fact]
        public void TheKindSetForSelectedAccountsRecalculatesTheTotals()
        {
            var viewModel = Load(this.host);
            viewModel.SelectedAccounts.Add(Row(viewModel, "401"));

            viewModel.GroupSetProfitCost(AccountKind.AccountKindProfit);

            Assert.Equal((int)AccountKind.AccountKindProfit, Row(viewModel, "401").Kind);
            // With 401 as profit, its debit 70 counts negatively: profits = 50 − 70 = −20, and
            // costs drop to 0.
            Assert.Equal((0m, -20m), (viewModel.AccountsSummary.Costs, viewModel.AccountsSummary.Profits));
            Assert.True(viewModel.IsDataChanged);
        }

        [Fact]
        public void TheBalancesAreReadAgainForTheFlagsAndThePeriod()
        {
            var viewModel = Load(this.host);

            viewModel.IncludeFinancialResults = false;
            // The balances are re-read asynchronously, so the value is polled until it settles;
            // without financial results 202 keeps only the 40.
            Assert.Equal(40m, TestHost.Eventually(() => Row(viewModel, "202").CreditBalance, v => v == 40m));

            viewModel.Period = "2025-03";
            // March 2025 lies before both of 202's records, so both balances read 0.
            Assert.Equal((0m, 0m), TestHost.Eventually(() => (Row(viewModel, "202").CreditBalance, Row(viewModel, "401").DebitBalance), v => v == (0m, 0m)));
        }

        [Fact]
        public void TheSaveTellsOfAddedAndDeletedAccountsAndRecordsEachChange()
        {
            var viewModel = Load(this.host);
            var changes = this.host.Published<NonTaxAccountsChangedEvent>();
            viewModel.AccountsDeleted = () => { };
            viewModel.SelectedAccounts.Add(Row(viewModel, "202"));
            // Removes the selected 202; the save reports it as deleted against the baseline.
            viewModel.DeleteAccounts();
            var added = new NonTaxAccountDTO();
            viewModel.Accounts.Add(added);
            added.Account = "201-2";
            Row(viewModel, "401").Kind = (int)AccountKind.AccountKindProfit;

            // The history is collected from the current list before Save.
            viewModel.UserOperationsHistory(viewModel.Accounts.ToList());
            viewModel.SaveCommand.Execute(null);

            Assert.Equal(("201-2", "202"), (changes.Single().AddedAccounts.Single(), changes.Single().DeletedAccounts.Single()));
            var history = ((UserOperationsHistoryService)this.host.Resolve<IUserOperationsHistoryService>()).Records;
            // One record per change: the kind change of 401, the added 201-2 and the deleted 202,
            // in that order.
            Assert.Equal(new[] { "Modyfikacja", "Dodanie", "Usunięcie" }, history.Select(r => r.Operation));
            Assert.All(history, r => Assert.Equal("jan", r.Login));
            // Reloading shows the saved set, and the save resets IsDataChanged.
            Assert.Equal(new[] { "401", "201-2" }, Load(this.host).Accounts.Select(a => a.Account));
            Assert.False(viewModel.IsDataChanged);
        }

        [Fact]
        public void AnAccountsEntriesOpenInTheRecordsCardIndexForThePeriodAndFlags()
        {
            var viewModel = Load(this.host);
            // Not accumulated, so the entries cover only the current month instead of the year so
            // far.
            viewModel.Accumulated = false;

            viewModel.GoToAccountEntriesCommand.Execute(Row(viewModel, "401"));

            var opened = ((ShellNavigator)this.host.Resolve<IShellNavigator>()).Opened.Single();
            Assert.Equal("AccountingRecordsCardIndexView", opened.Key);
            // The opened window's filter parameters are stored under the key the navigator
            // received.
            var parameters = XDocument.Parse(this.host.Resolve<IAccountingRecordsCardIndexFilterManager>().GetParametersFor(opened.Value)).Root;
            // The month is May 2025, and the window's default flags pass through as "true".
            Assert.Equal(("401", "2025-05-01", "2025-05-31", "true", "true"),
                (parameters.Element("Account").Value, parameters.Element("PeriodFrom").Value, parameters.Element("PeriodTo").Value, parameters.Element("Buffer").Value, parameters.Element("AddAmountsAccountedForFinancialResultAccount").Value));
        }

        [Fact]
        public void ClosingStoresTheFlagsForTheNextWindow()
        {
            var viewModel = Load(this.host);
            bool closed = false;
            viewModel.CloseView = () => closed = true;
            // Changed before closing so the stored settings can be told apart from the defaults.
            viewModel.IncludeBuffer = false;

            viewModel.CloseCommand.Execute(null);

            var next = this.host.Resolve<NonTaxAccountsParamsViewModel>();
            // A new view model reads the settings stored on close: buffer false, financial results
            // still true.
            next.GetNonTaxAccountsParamsViewSettings();
            Assert.True(closed);
            Assert.Equal((false, true), (next.IncludeBuffer, next.IncludeFinancialResults));
        }
    }
}
