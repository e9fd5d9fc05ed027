/*
 * Checks how the options of the turnovers windows narrow the rows they show. Each test gets a
 * fresh host on the company data from Data. It sends a parameter string through the host's Update
 * command and then reads the attached card index's rows. Turnovers drives the tree view and
 * LastLevelAccounts the last-analytical-level view. Both helpers resolve a new view model, give it
 * the id W1 and only then send parameters naming that id.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.CardIndex
{
    /// <summary>
    /// The window's options narrow the turnovers and last-level rows: kind of accounts, buffer, currency and off-balance accounts.
    /// </summary>
    public class TurnoversOptionsTests
    {
        /// <summary>
        /// xUnit makes a new class instance per test, so each test starts its own host on its own
        /// data and never sees another test's additions.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(Data());

        /// <summary>
        /// The test company with 201-3 (no BO, no records), 202 with a buffered record only, 401 off the balance sheet
        /// and 201-1 a contractors' dictionary account.
        /// </summary>
        private static Sage.PL.FK.Api.BusinessLayer.Repositories.CompanyData Data()
        {
            var data = TestHost.Data();
            // 201-3 enters the plan under 2, the same YearId the record and marker below use, and
            // gets no records, so it is the inactive leaf the Nieaktywne tests expect.
            data.AccountsPlan[2].Add("201-3");
            // The only record of 202 is flagged Buffer, so 202 counts as active only when the
            // buffer option is on.
            data.AccountingRecords.Add(new AccountingRecordsCardIndexDTO { Id = 7, YearId = 2, Account = "202", PeriodDate = new System.DateTime(2025, 2, 1), DebitAmount = 5m, Currency = "zł", Buffer = true });
            // 401 is off balance; the tree still lists it because Turnovers always passes
            // offBalanceAccounts as true.
            data.OffBalanceAccounts.Add("401");
            // IsDictionary 2 is the only non-zero marker, so AllAccountsCarryTheirDictionaryKind
            // expects 2 for 201-1 and 0 for every other account.
            data.AccountsMarkers.Add(new AccountMarkers { YearId = 2, Account = "201-1", IsDictionary = 2 });
            return data;
        }

        /// <summary>
        /// Shared by both views; the window id is fixed to W1, the same id the helpers give the
        /// view model, and the currency defaults to an empty string.
        /// </summary>
        private static string Parameters(string form, string kind, bool buffer, bool offBalanceAccounts, string currency = "") =>
            TestHost.TurnoverParameters(form, "W1", string.Empty, kind: kind, buffer: buffer, offBalanceAccounts: offBalanceAccounts, currency: currency);

        /// <summary>
        /// Resolves a new tree view model on every call, so the two calls in the currency test read
        /// two independent views.
        /// </summary>
        private List<AccountingTurnoversTreeRow> Turnovers(string kind = "Wszystkie", bool buffer = false, string currency = "")
        {
            var cardIndex = this.host.Attach(this.host.Resolve<AccountingTurnoversCardIndexViewModel>());
            cardIndex.UniqueId = "W1";
            // Sent after UniqueId is set, so the view already carries the W1 id these parameters
            // name.
            this.host.Execute("AccountingTurnoverParameters", "Update", Parameters("AccountingTurnoverParameters", kind, buffer, true, currency));
            return TestHost.Rows<AccountingTurnoversTreeRow>(cardIndex);
        }

        /// <summary>
        /// Runs the same sequence for the last-analytical-level view, with the buffer off and only
        /// the kind and the off-balance option varied, and returns the account numbers in row
        /// order.
        /// </summary>
        private IEnumerable<string> LastLevelAccounts(string kind, bool offBalanceAccounts)
        {
            var cardIndex = this.host.Attach(this.host.Resolve<AccountingTurnoversLastAnalyticalLevelCardIndexViewModel>());
            cardIndex.UniqueId = "W1";
            this.host.Execute("AccountingTurnoversLastAnalyticalLevelParameters", "Update", Parameters("AccountingTurnoversLastAnalyticalLevelParameters", kind, false, offBalanceAccounts));
            return TestHost.Rows<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>(cardIndex).Select(r => r.Account);
        }

        [Fact]
        public void AllAccountsCarryTheirDictionaryKind()
        {
            // Wszystkie lists every account of the plan, including the inactive 201-3 and 202 and
            // the off-balance 401-1-1.
            Assert.Equal(new[] { ("201", 0), ("201-1", 2), ("201-2", 0), ("201-3", 0), ("202", 0), ("401", 0), ("401-1-1", 0) }, this.Turnovers().Select(r => (r.Account, r.IsDictionary)));
        }

        [Fact]
        public void ActiveAccountsHaveABalanceOrRecordsInTheYear()
        {
            // 401-1-1 ma zapis w kwietniu: poza okresem, ale w roku
            Assert.Equal(new[] { "201", "201-1", "201-2", "401", "401-1-1" }, this.Turnovers("Aktywne").Select(r => r.Account));
        }

        [Fact]
        public void InactiveAccountsComeWithTheParentsLeadingToThem()
        {
            var rows = this.Turnovers("Nieaktywne");

            // 201 appears only as the parent leading to 201-3 and is flagged as having active
            // children; the two inactive accounts themselves are not.
            Assert.Equal(new[] { ("201", true), ("201-3", false), ("202", false) }, rows.Select(r => (r.Account, r.HasActiveChildAccounts)));
        }

        [Fact]
        public void TheBufferAddsItsRecordsToTheTurnoversAndTheActivity()
        {
            var rows = this.Turnovers("Aktywne", buffer: true);

            // With the buffer on, buffered records count in the amounts, so 201-2's credit is
            // expected to be 8, and 202 becomes active through its buffered record alone.
            Assert.Equal(8m, rows.Single(r => r.Account == "201-2").CreditAmount);
            Assert.Contains("202", rows.Select(r => r.Account));
        }

        [Fact]
        public void AllCurrenciesTakeEveryRecordAndForeignOnesTheRecordsInAForeignCurrency()
        {
            // Wszystkie sums every debit of 201 to 170, while the quoted "obce" value keeps only
            // foreign-currency records, 70, so 100 of that debit is in the home currency.
            Assert.Equal(170m, this.Turnovers(currency: "Wszystkie").Single(r => r.Account == "201").DebitAmount);
            Assert.Equal(70m, this.Turnovers(currency: "\"obce\"").Single(r => r.Account == "201").DebitAmount);
        }

        [Fact]
        public void TheLastLevelRowsFollowTheKindAndTheOffBalanceAccounts()
        {
            // The inactive kind with off-balance accounts gives only the leaves 201-3 and 202;
            // Wszystkie without off-balance accounts drops 401's branch and the parent 201,
            // leaving 201-1 to 201-3 and 202.
            Assert.Equal(new[] { "201-3", "202" }, this.LastLevelAccounts("Nieaktywne", true));
            Assert.Equal(new[] { "201-1", "201-2", "201-3", "202" }, this.LastLevelAccounts("Wszystkie", false));
        }
    }
}
