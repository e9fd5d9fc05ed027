/*
 * Checks the accounts markers features against a test host built from company data with account
 * markers, a catalogue of JPK markers and RPD positions. xUnit creates a new instance for each
 * test, so each test gets its own host. Tree() writes the JPK_KR_PD settings for year id 2 before
 * it resolves the tree view model and reads them. Load() publishes new form parameters and waits
 * until the tree replaces its row list. The tests then check the loaded rows, child rows, the
 * expand conditions, the assignment checks and messages, the markers dialog, notes and the top
 * plug-in.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DevExpress.Xpf.Grid;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Markers
{
    /// <summary>
    /// The accounts markers tree, its top plug-in, the JPK markers dialog and assigning markers.
    /// </summary>
    public class AccountsMarkersTests
    {
        /// <summary>
        /// The host is a field initializer, so it is built once per test instance from Data(). No
        /// state is shared between tests.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(Data());

        /// <summary>
        /// The test company (year 2025): account data with markers and the markers catalogue of both unit types.
        /// </summary>
        internal static CompanyData Data()
        {
            // Starts from the base company data and replaces only the marker-related parts.
            // Sub-accounts such as 201-1 or 202, which these tests load, are not added here.
            CompanyData data = TestHost.Data();
            // These are marker rows for year id 2. Account 201 has KR1 marker A1 and subtype 1.
            // Its sub-account 201-2 has only the tax marker PD_P. Account 401 has KR1 marker R1
            // and PD marker PD_K. The tests read these values back through the tree and the
            // dialog.
            data.AccountsMarkers = new List<AccountMarkers>
            {
                new AccountMarkers { YearId = 2, Account = "201", AccountType = "BILANSOWE", AccountSubtype = 1, IsDictionary = 2, JpkMarkerKR1 = "A1" },
                new AccountMarkers { YearId = 2, Account = "201-2", JpkMarkerPD = "PD_P" },
                new AccountMarkers { YearId = 2, Account = "401", AccountType = "WYNIKOWE", JpkMarkerKR1 = "R1", JpkMarkerPD = "PD_K" }
            };
            // The same catalogue is added for both unit types, so a dialog for KR_FULL and one for
            // KR_COMPACT look up identical shortcuts. Only the unit's filtering rules make their
            // offers differ.
            foreach (var unit in new[] { JPK_KR_PD_UnitType.KR_FULL, JPK_KR_PD_UnitType.KR_COMPACT })
            {
                data.JpkMarkers.AddRange(new[] { ("A1", "AKTYWA A1"), ("P1", "PASYWA P1"), ("R1", "RZIS R1"), ("INNE", "INNE pozabilansowe"), ("X", "Zapasy X") }
                    .Select(m => new JpkMarker { UnitType = unit, Shortcut = m.Item1, Description = m.Item2 }));
                // IsTaxMarker marks PD_K and PD_P as the PD markers. A PD dialog offers exactly
                // these two.
                data.JpkMarkers.AddRange(new[] { ("PD_K", "Koszty"), ("PD_P", "Przychody") }
                    .Select(m => new JpkMarker { UnitType = unit, IsTaxMarker = true, Shortcut = m.Item1, Description = m.Item2 }));
            }

            // Id 4 matches the BalanceArrangement value that Tree() writes, so the tree resolves
            // the name "Bilans". The shortcut KR_FULL resolves the unit type name "Pełna".
            data.DictionaryElements["Układy Bilansów"] = new List<DictionaryElement> { new DictionaryElement { Id = 4, Title = "Bilans" } };
            data.DictionaryElements["Typy jednostek JPK_KR_PD"] = new List<DictionaryElement> { new DictionaryElement { Shortcut = "KR_FULL", Title = "Pełna" } };
            data.RPDPositions = new List<RPDPosition>
            {
                new RPDPosition { Symbol = "P", Description = "PRZYCHODY", IsMain = true },
                new RPDPosition { Symbol = "P1", Description = "Przychody ze sprzedaży", JpkMarkerPD = "PD_P" },
                new RPDPosition { Symbol = "K1", Description = "Koszty NIE UJMOWANE w kosztach", JpkMarkerPD = "PD_K" }
            };
            return data;
        }

        /// <summary>
        /// The settings are written through the concrete metadata service for year id 2 before the
        /// view model is resolved. LoadSettingsJPK_KR_PD then reads them, so the order of these
        /// steps matters. Only overrideKRMarkers varies between callers.
        /// </summary>
        private AccountsMarkersTreeViewModel Tree(bool overrideKRMarkers = false)
        {
            var settings = new JPK_KR_PD_Settings();
            settings.BalanceArrangement.Value = 4;
            settings.UnitType.Value = "KR_FULL";
            settings.OverrideKRMarkers.Value = overrideKRMarkers;
            ((MetadataDTOGenericService)this.host.Resolve<IMetadataDTOGenericService>()).Write(settings, 2);
            var tree = this.host.Resolve<AccountsMarkersTreeViewModel>();
            tree.LoadSettingsJPK_KR_PD(false);
            return tree;
        }

        /// <summary>
        /// The current row list is captured before publishing. Load() then returns only when the
        /// tree has swapped in a different list, so it never returns the rows of an earlier load.
        /// </summary>
        private List<AccountsMarkersTreeRow> Load(AccountsMarkersTreeViewModel tree, string mask, bool onlyAssigned = false)
        {
            var parameters = new AccountsMarkersParameters();
            parameters.Account.Value = mask;
            parameters.ShowOnlyAssignedPositions.Value = onlyAssigned;
            var before = tree.TreeListData;
            // The tree receives its parameters through this published event, not through a direct
            // call.
            this.host.Publish(new ParametersChangedEvent<AccountsMarkersParameters>(parameters));
            return TestHost.Eventually(() => tree.TreeListData, rows => rows != before);
        }

        [Fact]
        public void TheFormsParametersLoadTheMaskAccountsWithTheirMarkersAndDescriptions()
        {
            var tree = this.Tree();
            var rows = this.Load(tree, "2*;401");

            // Semicolons separate masks. "2*" matches 201 and 202, and "401" matches itself, so
            // there are three top-level rows.
            Assert.Equal(new[] { "201", "202", "401" }, rows.Select(r => r.Account));
            // The extended description joins shortcut and catalogue text: "A1" + " - " + "AKTYWA
            // A1" gives "A1 - AKTYWA A1".
            Assert.Equal(("A1", "AKTYWA A1", "A1 - AKTYWA A1"), (rows[0].JpkMarkerKR1, rows[0].JpkMarkerKR1Description, rows[0].Position1DescriptionExt));
            // Row 401 takes its KR1 text "RZIS R1" and its PD text "Koszty" from the catalogue
            // entries for R1 and PD_K.
            Assert.Equal(("RZIS R1", "Koszty"), (rows[2].JpkMarkerKR1Description, rows[2].JpkMarkerPDDescription));
            Assert.False(rows[0].LastLevel);
            // 201 and 401 are not last level but 202 is, so LastLevel follows whether an account
            // has sub-accounts.
            Assert.True(rows[2].LastLevel is false && rows[1].LastLevel);

            // With only assigned positions, 202 drops out because it has no markers. Sub-account
            // 201-2 appears because of its PD_P marker, and its ParentId points at row 201.
            var assigned = this.Load(tree, "2*", onlyAssigned: true);
            Assert.Equal(new[] { "201", "201-2" }, assigned.Select(r => r.Account));
            Assert.Equal(assigned[0].Id, assigned[1].ParentId);

            // Parameters given while a load runs are loaded when it ends
            var latest = new AccountsMarkersParameters();
            latest.Account.Value = "401";
            // The handler publishes the "401" parameters from inside the completion of the "2*"
            // load. It then sleeps 300 ms to hold that moment open. Clearing latest makes it act
            // only once, so the completion of the 401 load does not publish again.
            tree.DataLoadingCompleted += (s, e) =>
            {
                if (latest != null)
                {
                    this.host.Publish(new ParametersChangedEvent<AccountsMarkersParameters>(latest));
                    latest = null;
                    System.Threading.Thread.Sleep(300);
                }
            };
            this.Load(tree, "2*");
            // Waits until the tree has also loaded the parameters queued during the previous load.
            Assert.Equal(new[] { "401" }, TestHost.Eventually(() => tree.TreeListData.Select(r => r.Account).ToArray(), a => a.SequenceEqual(new[] { "401" })));
        }

        [Fact]
        public void JpkSettingsGiveArrangementUnitAndOverrideAndASettingsChangeOnlyRereadsTheOverride()
        {
            var tree = this.Tree();

            // The profit-and-loss arrangement is never set, so it stays id 0 with the name "nie
            // wybrano".
            Assert.Equal((4, "Bilans", 0, "nie wybrano", "KR_FULL", "Pełna", false),
                (tree.BalanceArrangementId, tree.BalanceArrangementName, tree.ProfitAndLossArrangementId, tree.ProfitAndLossArrangementName, tree.UnitType, tree.UnitTypeName, tree.IsOverrideKRMarkersEnabled));

            // The new settings set only the override flag. Arrangement and unit type stay
            // unchanged after the change event, which shows that only the override flag is reread.
            var settings = new JPK_KR_PD_Settings();
            settings.OverrideKRMarkers.Value = true;
            ((MetadataDTOGenericService)this.host.Resolve<IMetadataDTOGenericService>()).Write(settings, 2);
            this.host.Publish(new JpkKrPdSettingsChangedEvent());

            Assert.Equal((true, "KR_FULL", "Bilans"), (tree.IsOverrideKRMarkersEnabled, tree.UnitType, tree.BalanceArrangementName));
        }

        [Fact]
        public void ExpandingARowReadsItsNearestSubAccounts()
        {
            var tree = this.Tree();
            var rows = this.Load(tree, "201;401");

            // The children of 201 are its direct sub-accounts. 201-2 carries PD_P from the marker
            // rows, and 201-1 has no marker row, so its PD marker is null.
            var children = tree.LoadChildTreeRows(rows[0], tree.AccountsMarkersParameters).ToList();

            Assert.Equal(new[] { ("201-1", (string)null), ("201-2", "PD_P") }, children.Select(c => (c.Account, c.JpkMarkerPD)));
            Assert.All(children, c => Assert.Equal((rows[0].Id, true), (c.ParentId, c.LastLevel)));
            // For 401, the single child returned is 401-1-1.
            Assert.Equal("401-1-1", tree.LoadChildTreeRows(rows[1], tree.AccountsMarkersParameters).Single().Account);
        }

        [Fact]
        public void GroupExpansionOpensNodesToTheLevelOrAllButContractorsOrToDictionaries()
        {
            // The root node has no parent and the child sits one level below it. Each condition
            // takes a row and a node and returns whether to expand.
            var root = new TreeListNode();
            var child = new TreeListNode { ParentNode = root };
            var contractors = new AccountsMarkersTreeRow { IsDictionary = 2 };

            // ExpandToLevel(1) opens the root node even for a contractors row (IsDictionary 2) but
            // not the node one level deeper.
            Assert.Equal((true, false), (AccountsMarkersExpandNodesCondition.ExpandToLevel(1)(contractors, root), AccountsMarkersExpandNodesCondition.ExpandToLevel(1)(contractors, child)));
            // ExpandWithoutContractors refuses IsDictionary 2 and opens IsDictionary 1.
            Assert.Equal((false, true), (AccountsMarkersExpandNodesCondition.ExpandWithoutContractors()(contractors, root), AccountsMarkersExpandNodesCondition.ExpandWithoutContractors()(new AccountsMarkersTreeRow { IsDictionary = 1 }, root)));
            // ExpandToDictionary opens an ordinary row and stops at the dictionary row.
            Assert.Equal((true, false), (AccountsMarkersExpandNodesCondition.ExpandToDictionary()(new AccountsMarkersTreeRow(), root), AccountsMarkersExpandNodesCondition.ExpandToDictionary()(contractors, root)));
        }

        [Fact]
        public void MarkersCanBeAssignedNeitherToDictionaryElementsNorPDToNonTaxAccounts()
        {
            var service = this.host.Resolve<IAccountsMarkersViewUIService>();
            var messages = (ShowMessage)this.host.Resolve<IShowMessage>();
            // The element argument is mapped from a tree row through the host's AutoMapper.
            // HasDictionaryAncestor marks it as a dictionary element.
            var element = this.host.Resolve<IFactory<IMapper>>().Get().Map<AccountMarkersAvailabilityArgs>(new AccountsMarkersTreeRow { Account = "201-1", HasDictionaryAncestor = true });
            var nonTax = new AccountMarkersAvailabilityArgs { Account = "401", NonTaxAccount = true };

            // A non-tax account passes for OC markers. The element fails for OC, and the pair
            // fails for PD.
            Assert.True(service.CheckCanAssignMarkersToAccountsAndShowMessages(new List<AccountMarkersAvailabilityArgs> { nonTax }, JpkMarkersType.OC));
            Assert.False(service.CheckCanAssignMarkersToAccountsAndShowMessages(new List<AccountMarkersAvailabilityArgs> { element }, JpkMarkersType.OC));
            Assert.False(service.CheckCanAssignMarkersToAccountsAndShowMessages(new List<AccountMarkersAvailabilityArgs> { element, nonTax }, JpkMarkersType.PD));
            // The recorded messages end with the rejected accounts, 201-1 and then 401.
            Assert.Equal(new[] { "201-1", "401" }, messages.Messages.Select(m => m.Split(' ').Last()));
        }

        [Fact]
        public void TheChosenMarkersAreAssignedAndTheReloadedRowsShowThem()
        {
            var tree = this.Tree();
            var row = this.Load(tree, "201").Single();
            var service = (AccountsMarkersViewUIService)this.host.Resolve<IAccountsMarkersViewUIService>();

            // The KR dialog is built from row 201's subtype, type and current KR1 marker. Subtype
            // 1 makes it fill a second-position list, which is awaited next.
            var dialog = service.CreateAccountJpkMarkersViewModel(false, new AccountsArgs(row.AccountSubtype, tree.UnitType, row.Position1DescriptionExt, null,
                new List<string> { row.Account }, row.AccountType, row.JpkMarkerKR1, null, null, new List<AccountsMarkersTreeRow> { row }));
            TestHost.Eventually(() => dialog.AccountJpkMarkers2Collection, c => c != null);
            dialog.SelectedKRMarker2 = "P1";
            dialog.SelectMarkerExecuted();
            // The dialog's three selections go to the assignment together with balance arrangement
            // 4 and profit-and-loss arrangement 0.
            var markers = service.AssignMarkersToAccounts(new List<AccountsMarkersTreeRow> { row }, 4, 0, (dialog.SelectedKRMarker1, dialog.SelectedKRMarker2, dialog.SelectedPDMarker), false);

            // The initial A1 is kept as marker 1, P1 is added as marker 2, and the PD marker stays
            // null.
            Assert.Equal(("A1", "P1", null), markers);
            Assert.Equal((JpkMarkerType.Position2, "201"), (dialog.MarkerType, dialog.ProvidedAccountsText));
            // After the reload, marker 2 shows its catalogue text "PASYWA P1", whose second word
            // is "P1".
            Assert.Equal(("A1", "P1"), this.Load(tree, "201").Select(r => (r.JpkMarkerKR1, r.JpkMarkerKR2Description.Split(' ')[1])).Single());
        }

        [Fact]
        public void ANoteOnARowIsKeptForTheAccount()
        {
            // The popup stub answers OK with note XML, as a filled note dialog would. The answer
            // must be set before the dialog is shown.
            var popups = (PopupUIService)this.host.Resolve<IPopupUIService>();
            popups.Answer = MessageResult.OK;
            popups.AnswerData = "<AccountNote><NoteDescription>Do sprawdzenia</NoteDescription><IsImportantNote>true</IsImportantNote></AccountNote>";
            var tree = this.Tree();
            var row = this.Load(tree, "202").Single();

            var result = this.host.Resolve<IAccountsMarkersViewUIService>().ShowAccountMarkerNoteDialog(row.YearId, row.Account, row.AccountId, "Konto: 202");

            // The result carries confirmation, note text and importance. The reload shows the text
            // with the label "Notatka WAŻNA" for an important note.
            Assert.Equal((true, "Do sprawdzenia", true), result);
            Assert.Equal(("Do sprawdzenia", "Notatka WAŻNA"), this.Load(tree, "202").Select(r => (r.Note, r.NoteLabel)).Single());
        }

        [Fact]
        public void TheTopPluginShowsTheFormsMaskAndFlagCountsTheFlagChangeAndOpensTheForm()
        {
            var plugin = this.host.Attach(this.host.Plugin<AccountsMarkersTreeRow, AccountsMarkersCardIndexTopPluginViewModel>());
            var telemetry = (TelemetryService)this.host.Resolve<ITelemetryService>();
            // Eight masks of five characters plus seven semicolons make 47 characters. The plug-in
            // shows only the first 40, followed by "[...]".
            string mask = string.Join(";", Enumerable.Repeat("201-1", 8));

            // The same form update is executed twice.
            this.host.Execute("AccountsMarkersParameters", "Update", $"<AccountsMarkersParameters><Account>{mask}</Account><ShowOnlyAssignedPositions>true</ShowOnlyAssignedPositions></AccountsMarkersParameters>");
            this.host.Execute("AccountsMarkersParameters", "Update", $"<AccountsMarkersParameters><Account>{mask}</Account><ShowOnlyAssignedPositions>true</ShowOnlyAssignedPositions></AccountsMarkersParameters>");

            // The flag is displayed as "Tak".
            Assert.Equal((mask.Substring(0, 40) + "[...]", "Tak"), (plugin.ActualAccountText, plugin.ShowOnlyAssignedPositions));
            // After both updates there is a single page view with this key.
            Assert.Single(telemetry.PageViews, v => v.Key == "Okno parametry JPK_KR_PD");

            // Opening the form passes the current form XML, which contains the mask, as its
            // initial data, together with the parameters data-operations service.
            plugin.OpenParametersDialogCommand.Execute(null);
            var args = ((PopupUIService)this.host.Resolve<IPopupUIService>()).LastArgs;
            Assert.Contains(mask, args.InitialData);
            Assert.IsType<ViewLayer.Metadata.Services.AccountsMarkersParametersDataOperationsUIService>(args.DataOperationsService);
        }
    }
}
