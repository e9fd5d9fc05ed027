/*
 * Drives the white list check view models through the test host, with contractors and the VAT
 * payers' registry set up in memory. The constructor registers contractors 1 and 2 with tax
 * numbers and puts only the spaced account, without its spaces, in the registry under contractor
 * 1's tax number; ids 3 and 4 stay unknown. Each test puts rows in Source, selects them, runs a
 * command and reads the view model, the rows and the messages the host recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;
using Sage.PL.Subjects.Interfaces.Contractors.Services;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Dialogs
{
    /// <summary>
    /// The white list check of the settlements' accounts and the check before a bulk transfer.
    /// </summary>
    public class WhiteListAccountsVerificationTests
    {
        /// <summary>
        /// Written with spaces on purpose: 26 digits once the spaces are stripped, so it matches
        /// the registry entry built without them.
        /// </summary>
        private const string Registered = "12 1020 1026 0000 0422 7020 1111";

        /// <summary>
        /// Also 26 digits, but registered for no tax number.
        /// </summary>
        private const string Other = "34102010260000042270202222";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh host, registry and
        /// message list.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start();

        private readonly ShowMessage messages;

        public WhiteListAccountsVerificationTests()
        {
            this.messages = (ShowMessage)this.host.Resolve<IShowMessage>();
            var contractors = (ContractorsRepository)this.host.Resolve<IContractorsRepository>();
            contractors.Contractors.Add(new Contractor { Id = 1, NIP = "5260001246" });
            contractors.Contractors.Add(new Contractor { Id = 2, NIP = "7740001454" });
            ((ContractorChecksUIService)this.host.Resolve<IContractorChecksUIService>()).TaxPayers["5260001246"] = new List<string> { Registered.Replace(" ", string.Empty) };
        }

        /// <summary>
        /// Every row starts selected; a verification date is set only when given.
        /// </summary>
        private static T Row<T>(string number, int contractorId, string account, DateTime? verified = null) where T : WhiteListAccountsVerificationData, new()
            => new T { Number = number, ContractorId = contractorId, AccountNumber = account, IsSelected = true, VerificationDate = verified };

        private static WhiteListAccountsVerificationData2 Row2(string number, int contractorId, string account, decimal vat)
        {
            WhiteListAccountsVerificationData2 row = Row<WhiteListAccountsVerificationData2>(number, contractorId, account);
            row.AmountOfVatTax = vat;
            return row;
        }

        [Fact]
        public void TheSelectedAccountsNotCheckedTodayAreCheckedAndTheCountsAndErrorsReported()
        {
            var check = this.host.Resolve<WhiteListAccountsVerificationViewModel>();
            check.Source = new List<WhiteListAccountsVerificationData>
            {
                Row<WhiteListAccountsVerificationData>("FV 1", 1, Registered),
                Row<WhiteListAccountsVerificationData>("FV 2", 1, Registered),
                Row<WhiteListAccountsVerificationData>("FV 3", 2, "12 3456"),
                Row<WhiteListAccountsVerificationData>("FV 4", 3, Other),
                Row<WhiteListAccountsVerificationData>("FV 5", 2, string.Empty),
                Row<WhiteListAccountsVerificationData>("FV 6", 4, Other, DateTime.Now)
            };
            // Assumed to pick up the rows' IsSelected flags; the count is text, "6" for all six
            // rows.
            check.InitializeSelection();
            Assert.Equal("6", check.SelectedItemsCount);
            check.CheckCmd.Execute();

            // FV 1 and FV 2 pass the registry check and get today's date. FV 6 already had today's
            // date, so the expected counts leave it out.
            Assert.All(check.Source.Take(2), r => Assert.Equal((true, DateTime.Today), (r.IsOnWhitelist.Value, r.VerificationDate.Value.Date)));
            // FV 3's "12 3456" is not 26 digits, so the service answers RACHUNEK and the row keeps
            // no result. FV 4 (unknown contractor 3) answers KONTRAHENT, and FV 5, with no
            // account, is only counted.
            Assert.Equal((null, null), (check.Source[2].IsOnWhitelist, check.Source[2].VerificationDate));
            Assert.Equal(
                "Sprawdzono: aktualne dane: 1 kontrahentów, zaktualizowano dane: 1 kontrahentów, rozrachunki bez wskazanego rachunku bankowego: 1." + Environment.NewLine +
                "Wystąpiły błędy:" + Environment.NewLine + "FV 3: RACHUNEK - Niepoprawny numer rachunku" + Environment.NewLine + "FV 4: KONTRAHENT - Nieznany kontrahent lub brak numeru NIP" + Environment.NewLine,
                this.messages.Messages.Single());

            int closed = 0;
            check.CloseView = new DelegateCommand(() => closed++);
            // Applying closes the view through CloseView exactly once.
            check.ApplyCmd.Execute();
            Assert.Equal((MessageResult.OK, 1), (check.DialogResult, closed));
        }

        [Fact]
        public void TheBulkTransferCheckFlagsAmbiguousAccountsSwapsAContractorsAccountAndChecksBeforeApply()
        {
            var check = this.host.Resolve<WhiteListAccountsVerification2ViewModel>();
            check.WhiteListAccountsVerificationParametr = new WhiteListAccountsVerificationParameter { ApplyButtonContent = "Zastosuj", BulkTransferOfSplitPayment = true };
            var changed = new List<string>();
            check.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            check.Source = new List<WhiteListAccountsVerificationData2>
            {
                Row2("FV 1", 1, Registered, 10m), Row2("FV 2", 1, Registered.Replace(" ", string.Empty), 5m),
                Row2("FV 3", 2, Registered, 23m), Row2("FV 4", 2, Other, -23m), Row2("FV 5", 3, string.Empty, 5m)
            };
            Assert.Contains(nameof(check.Source), changed);
            // Contractor 1's two accounts differ only in spaces and are not flagged. Contractor 2
            // has two different accounts, so both rows are flagged, and FV 5 is flagged for its
            // empty account.
            Assert.Equal(new[] { false, false, true, true, true }, check.Source.Select(r => r.IsErrorInData));
            check.InitializeSelection();
            int done = 0;
            check.WhiteListAccountsVerificationDone += (s, e) => done++;
            check.ApplyCmd.Execute();
            Assert.StartsWith("Znaleziono kontrahenta z niejednoznacznie określonym rachunkiem bankowym. " + Environment.NewLine + "Np.: FV 3", this.messages.Messages.Last());

            // The account from the contractor's card goes to all of that contractor's settlements.
            check.contractorSettlements = check.Source.Where(x => x.ContractorId == 2).ToList();
            // Sets the account, its id and the white list result on every row in
            // contractorSettlements, and clears the error flag.
            check.ChangeAccountNumberInContractorSettlements(Other, 9, true, DateTime.Today);
            Assert.All(check.Source.Skip(2).Take(2), r => Assert.Equal((Other, 9, false, true), (r.AccountNumber, r.AccountId, r.IsErrorInData, r.IsOnWhitelist.Value)));
            Assert.Equal(Other, check.Accounts.Single().AccountNumber);

            // With FV 5 out of the selection, the next blocker is contractor 2's VAT: 23 + (-23) =
            // 0.
            check.SelectedItems.Remove(check.Source[4]);
            check.ApplyCmd.Execute();
            Assert.StartsWith("Znaleziono kontrahenta z zerową kwotą VAT przelewu. " + Environment.NewLine + "Np.: FV 3", this.messages.Messages.Last());
            // Neither refused apply raises WhiteListAccountsVerificationDone.
            Assert.Equal(0, done);

            check.SelectedItems.Remove(check.Source[2]);
            check.SelectedItems.Remove(check.Source[3]);
            check.ApplyCmd.Execute();
            Assert.Equal((MessageResult.OK, 1), (check.DialogResult, done));
        }

        [Fact]
        public void OnlyTheFirstTwentyErrorsAreListed()
        {
            var check = this.host.Resolve<WhiteListAccountsVerification2ViewModel>();
            // Accounts "1" to "22" all fail the 26-digit rule, giving 22 RACHUNEK errors.
            check.Source = Enumerable.Range(1, 22).Select(i => Row2($"FV {i}", 2, i.ToString(), 1m)).ToList();
            check.InitializeSelection();
            check.CheckCmd.Execute();
            // RemoveEmptyEntries drops the empty line left by the message's final line break.
            string[] lines = this.messages.Messages.Single().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(20, lines.Count(l => l.Contains("RACHUNEK")));
            Assert.Equal("więcej...", lines.Last());
        }

        [Fact]
        public void TheSavedGridLayoutCanBeRemoved()
        {
            var check = this.host.Resolve<WhiteListAccountsVerification2ViewModel>();
            check.SaveDefaultLayoutSettings("<layout/>", "View", "Grid");
            check.RemoveLayoutSetting();
            // The key is expected to join "FKapi" with the view and grid names given to
            // SaveDefaultLayoutSettings; once the setting is removed, reading it gives null.
            Assert.Null(this.host.Resolve<ICommonLayoutSettingsService>().ReadLayoutSetting("FKF", "FKapi_View_Grid", true));
        }
    }
}
