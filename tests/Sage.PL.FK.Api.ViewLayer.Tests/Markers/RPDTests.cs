/*
 * Tests the income tax settlement (RPD) view model against company data shared with the accounts
 * markers tests. Each test gets its own host, and through it its own store. Open resolves a view
 * model and runs its load command. Calling it again later gives a fresh view model that reads back
 * whatever an earlier one saved. The host's popup service test double is scripted with an answer
 * and reply XML, which stand in for the parameters and note dialogs.
 */
using System.Linq;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Markers
{
    /// <summary>
    /// The income tax settlement (RPD) by the accounts' PD markers.
    /// </summary>
    public class RPDTests
    {
        /// <summary>
        /// Built with the accounts markers data so the PD-marked accounts and their turnovers
        /// exist.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(AccountsMarkersTests.Data());

        /// <summary>
        /// Runs the load command as the window would; without it RowsList stays unread.
        /// </summary>
        private AccountsMarkersRPDViewModel Open()
        {
            var rpd = this.host.Resolve<AccountsMarkersRPDViewModel>();
            rpd.OnLoadedCommand.Execute(null);
            return rpd;
        }

        /// <summary>
        /// Projects every row to its (Calculated, Final) pair in row order, so one assert checks
        /// all three positions.
        /// </summary>
        private (decimal? Calculated, decimal? Final)[] Amounts(AccountsMarkersRPDViewModel rpd)
            => rpd.RowsList.Select(r => (r.CalculatedAmount, r.FinalAmount)).ToArray();

        [Fact]
        public void OnLoadThePositionsAreReadWithTheirDescriptionsAdjusted()
        {
            var rpd = this.Open();

            Assert.Equal(new[] { "P", "P1", "K1" }, rpd.RowsList.Select(r => r.Symbol));
            Assert.Equal("Koszty NIEUJMOWANE w kosztach", rpd.RowsList[2].Description);
        }

        [Fact]
        public void CalculatingTakesTheTurnoversOfThePDMarkedAccountsAndTheFinalAmountsAddTheCorrections()
        {
            var popups = (PopupUIService)this.host.Resolve<IPopupUIService>();
            var rpd = this.Open();
            // No OK answer has been scripted yet, so the parameters dialog is not confirmed and
            // every amount stays null.
            rpd.ShowParametersAndCalculateAmounts();
            Assert.Equal(new (decimal?, decimal?)[] { (null, null), (null, null), (null, null) }, this.Amounts(rpd));

            popups.Answer = MessageResult.OK;
            popups.AnswerData = "<AccountsMarkersRPDParameters><IncludeBufferData>true</IncludeBufferData></AccountsMarkersRPDParameters>";
            rpd.ShowParametersAndCalculateAmounts();
            // With the buffer included P1 reads 62 and K1 reads 70, and P's final is their sum: 62
            // + 70 = 132, while P's own calculated amount is 0.
            Assert.Equal(new (decimal?, decimal?)[] { (0m, 132m), (62m, 62m), (70m, 70m) }, this.Amounts(rpd));

            // A correction set before recalculating survives it and is added on top of the new
            // calculated amount.
            rpd.RowsList[1].CorrectionAmount = 8m;
            popups.AnswerData = "<AccountsMarkersRPDParameters><IncludeBufferData>false</IncludeBufferData></AccountsMarkersRPDParameters>";
            rpd.ShowParametersAndCalculateAmounts();
            // Without the buffer P1 reads 70, its final is 70 + 8 = 78, and P's final becomes 78 +
            // 70 = 148.
            Assert.Equal(new (decimal?, decimal?)[] { (0m, 148m), (70m, 78m), (70m, 70m) }, this.Amounts(rpd));
            Assert.True(rpd.IsDataChanged);
        }

        [Fact]
        public void EditedAmountsAreSavedCancelledOrClosedByMode()
        {
            var rpd = this.Open();
            int closed = 0;
            rpd.CloseView = () => closed++;
            // Outside edit mode only Edit is enabled.
            Assert.Equal((true, false, false), (rpd.EditCommand.CanExecute(null), rpd.SaveCommand.CanExecute(null), rpd.CancelCommand.CanExecute(null)));

            rpd.EditCommand.Execute(null);
            rpd.RowsList[1].CorrectionAmount = 5m;
            // Recomputes the final amounts from the corrections so the saved row carries the new
            // value.
            rpd.CalculateRowsValues();
            Assert.Equal((true, true, false), (rpd.SaveCommand.CanExecute(null), rpd.CancelCommand.CanExecute(null), rpd.CloseCommand.CanExecute(null)));
            rpd.SaveCommand.Execute(null);
            // A freshly opened view model reads the saved final 5, and saving also leaves edit
            // mode.
            Assert.Equal((5m, false), (this.Open().RowsList[1].FinalAmount, rpd.EditMode));

            rpd.EditCommand.Execute(null);
            rpd.RowsList[1].CorrectionAmount = 9m;
            // Cancel restores the last saved correction, 5, over the unsaved 9.
            rpd.CancelCommand.Execute(null);
            Assert.Equal(5m, rpd.RowsList[1].CorrectionAmount);

            rpd.CloseCommand.Execute(null);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void APositionsNoteIsKept()
        {
            var popups = (PopupUIService)this.host.Resolve<IPopupUIService>();
            popups.Answer = MessageResult.OK;
            popups.AnswerData = "<AccountNote><NoteDescription>Korekta z audytu</NoteDescription><IsImportantNote>false</IsImportantNote></AccountNote>";

            // The scripted reply is what the note dialog returns, as (confirmed, text, important).
            var result = this.host.Resolve<IAccountsMarkersRPDUIService>().ShowRPDNoteDialog(2, "K1", "Pozycja: K.1");

            Assert.Equal((true, "Korekta z audytu", false), result);
            // The note is stored and read back on the K1 row of a newly loaded view model.
            Assert.Equal("Korekta z audytu", this.Open().RowsList[2].Note);
        }
    }
}
