/*
 * Checks the JPK markers dialog that the UI service builds for one row of account 201, using the
 * company data of AccountsMarkersTests. Dialog() creates the view model and waits until its
 * background load has filled the list it uses. Offered() flattens that list into a string of
 * shortcuts. The tests check which markers are offered for each unit, account type and override
 * setting. They also check what confirming the dialog keeps, clears or reports through its events.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Markers
{
    /// <summary>
    /// The JPK markers dialog: the markers it offers and what confirming it gives.
    /// </summary>
    public class JpkMarkersDialogTests
    {
        /// <summary>
        /// The host uses the same data as the markers tree tests, so both unit types share one
        /// catalogue.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(AccountsMarkersTests.Data());

        private AccountJpkMarkersViewModel Dialog(bool pd, string unit, string accountType, int subtype = 0, string kr1 = null, string kr2 = null, string pdMarker = null)
        {
            var row = new AccountsMarkersTreeRow { Account = "201", JpkMarkerKR1 = kr1, JpkMarkerKR2 = kr2, JpkMarkerPD = pdMarker };
            var dialog = ((AccountsMarkersViewUIService)this.host.Resolve<IAccountsMarkersViewUIService>()).CreateAccountJpkMarkersViewModel(pd,
                new AccountsArgs(subtype, unit, null, null, new List<string> { "201" }, accountType, kr1, kr2, pdMarker, new List<AccountsMarkersTreeRow> { row }));
            // A PD dialog fills the PD list and a KR dialog fills the first-position list. The
            // wait targets the list that Offered() reads.
            TestHost.Eventually(() => pd ? dialog.AccountJpkMarkersPDCollection : dialog.AccountJpkMarkers1Collection, c => c != null);
            return dialog;
        }

        /// <summary>
        /// The PD list is used when it is not null, otherwise the first-position list. The expected
        /// strings begin with a comma because the first offered entry has an empty or null
        /// shortcut.
        /// </summary>
        private static string Offered(AccountJpkMarkersViewModel dialog)
            => string.Join(",", (dialog.AccountJpkMarkersPDCollection ?? dialog.AccountJpkMarkers1Collection).Select(m => m.Shortcut));

        [Fact]
        public void TheUnitsMarkersAreFilteredByAccountTypeAndCompactUnitUnlessOverridden()
        {
            // The mixed-case type "Bilansowe" still gets the balance markers A1 and P1 plus INNE.
            Assert.Equal(",A1,P1,INNE", Offered(this.Dialog(false, "KR_FULL", "Bilansowe")));
            Assert.Equal(",R1,INNE", Offered(this.Dialog(false, "KR_FULL", "WYNIKOWE")));
            // A compact unit offers nothing at all for a profit-and-loss account, not even the
            // empty entry.
            Assert.Equal("", Offered(this.Dialog(false, "KR_COMPACT", "WYNIKOWE")));
            Assert.Equal(",INNE", Offered(this.Dialog(false, "KR_COMPACT", "POZABILANSOWE")));
            // A PD dialog offers both tax markers even for the compact unit.
            Assert.Equal(",PD_K,PD_P", Offered(this.Dialog(true, "KR_COMPACT", "WYNIKOWE")));
            // Without an account type, the whole KR catalogue is offered, including X.
            Assert.Equal(",A1,P1,R1,INNE,X", Offered(this.Dialog(false, "KR_FULL", null)));

            var settings = new Api.Interfaces.Metadata.DTO.JPK_KR_PD_Settings();
            settings.OverrideKRMarkers.Value = true;
            ((Common.Metadata.API.Services.MetadataDTOGenericService)this.host.Resolve<Common.Metadata.API.Services.IMetadataDTOGenericService>()).Write(settings, 2);
            // With the override on, the compact unit's profit-and-loss account gets the full
            // unit's markers without X.
            Assert.Equal(",A1,P1,R1,INNE", Offered(this.Dialog(false, "KR_COMPACT", "WYNIKOWE")));
        }

        [Fact]
        public void ConfirmingKeepsTheInitialMarkerClearsOneNoLongerOfferedAndTakesBothKRMarkersOrNeither()
        {
            // Counts MarkerSelected events across the dialogs of this test.
            var selected = 0;
            var pd = this.Dialog(true, "KR_FULL", "WYNIKOWE", pdMarker: "PD_K");
            // The command cannot execute yet, even though an initial PD marker is set.
            Assert.False(pd.SelectMarkerCommand.CanExecute(null));
            pd.MarkerSelected += (s, e) => selected++;
            // Confirming keeps PD_K and raises MarkerSelected once.
            pd.SelectMarkerExecuted();
            Assert.Equal(("PD_K", 1), (pd.SelectedPDMarker, selected));

            // Confirmed before the background load has filled the list: the initial marker stays
            var early = this.host.Resolve<AccountJpkMarkersViewModel>();
            (early.MarkerType, early.InitialAccountMarkerKR1) = (JpkMarkerType.Position1, "A1");
            // This dialog is resolved directly, so no list is loaded. Confirming still keeps the
            // initial A1.
            early.SelectMarkerExecuted();
            Assert.Equal("A1", early.SelectedKRMarker1);

            // R1 is not offered to a balance account, so marker 1 is cleared. Marker 2 is cleared
            // with it, and the event count rises to 2.
            var one = this.Dialog(false, "KR_FULL", "BILANSOWE", kr1: "R1", kr2: "P1");
            one.MarkerSelected += (s, e) => selected++;
            one.SelectMarkerExecuted();
            Assert.Equal(("", "", 2), (one.SelectedKRMarker1, one.SelectedKRMarker2, selected));

            // Subtype 1 gives the dialog a second-position list. Choosing only marker 1 enables
            // the command.
            var both = this.Dialog(false, "KR_FULL", "BILANSOWE", subtype: 1);
            TestHost.Eventually(() => both.AccountJpkMarkers2Collection, c => c != null);
            var warnings = new List<string>();
            both.WarningChoosenMarker += (s, e) => warnings.Add(e.Message);
            both.SelectedKRMarker1 = "A1";
            Assert.True(both.SelectMarkerCommand.CanExecute(null));
            both.SelectMarkerExecuted();
            // The count stays at 2, so a choice of marker 1 alone does not raise MarkerSelected.
            Assert.Equal(2, selected);
            // Instead, the warning event reports that only the first marker was assigned.
            Assert.StartsWith("Nadano tylko Znacznik1.", warnings.Single());
            // Several dialogs were created in this test, yet only one page view with this key is
            // recorded.
            Assert.Single(((TelemetryService)this.host.Resolve<ITelemetryService>()).PageViews, v => v.Key == "Okno znaczniki JPK_KR_PD");
        }
    }
}
