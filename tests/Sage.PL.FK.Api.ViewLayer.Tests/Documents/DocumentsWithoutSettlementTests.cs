/*
 * Exercises the documents without settlement screens over DocumentsData. The parameters dialog
 * applies and cancels its document type drop-down and validates on save, and the saved selection
 * becomes a DocumentsWithoutSettlementParameters for the card index. The card index lists postings
 * flagged as unsettled, with or without buffered documents. A separate test opens the company as
 * of year 1 to check the default period. The last test checks the texts of the top plug-in and how
 * it keeps earlier texts when handed empty ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Documents
{
    /// <summary>
    /// The documents without settlement: their parameters dialog, card index and top plug-in.
    /// </summary>
    public class DocumentsWithoutSettlementTests
    {
        private readonly IContainerProvider host = TestHost.Start(DocumentsData.Data());

        [Fact]
        public void TheDialogValidatesAndSavesAndTheCardIndexListsTheUnsettledPostings()
        {
            var dialog = this.host.Resolve<DocumentsWithoutSettlementParametersViewModel>();
            var errors = new List<string>();
            bool? closed = null;
            dialog.ErrorOccurred += (s, e) => errors.AddRange(e.MessageList.Select(m => m.Message));
            dialog.CloseDialogAction = result => closed = result;
            dialog.ClosePopupAction = () => { };
            Assert.Equal(("2025-01", "2025-05", "Wszystkie"), (dialog.PeriodFrom, dialog.PeriodTo, dialog.DocumentTypesSelectionText));
            // The list begins with a "Wszystkie" entry, followed by only PK and FZ of the four
            // definitions.
            Assert.Equal(new[] { "Wszystkie", "PK", "FZ" }, dialog.DocumentsTypesSource.Select(t => t.Name));
            // Cancelling with nothing changed keeps the applied text.
            dialog.CancelDropCommand.Execute("DocumentTypesSelectionText");
            Assert.Equal("Wszystkie", dialog.DocumentTypesSelectionText);

            // Every entry is unchecked, including "Wszystkie", so the applied selection becomes
            // empty.
            dialog.DocumentsTypesSource.ToList().ForEach(t => t.IsSelected = false);
            dialog.ApplyDropCommand.Execute("DocumentTypesSelectionText");
            dialog.Save();
            Assert.Equal(new[] { "1. Pole 'Typ dokumentu' nie może być puste" }, errors);
            Assert.Null(closed);

            dialog.DocumentsTypesSource.Single(t => t.Name == "FZ").IsSelected = true;
            dialog.ApplyDropCommand.Execute("DocumentTypesSelectionText");
            // The uncheck after Apply is undone by Cancel, which restores the last applied state:
            // only FZ checked.
            dialog.DocumentsTypesSource.Single(t => t.Name == "FZ").IsSelected = false;
            dialog.CancelDropCommand.Execute("DocumentTypesSelectionText");
            Assert.Equal(new bool?[] { false, false, true }, dialog.DocumentsTypesSource.Select(t => t.IsSelected));
            dialog.Save();
            Assert.True(closed);
            // With one type chosen, the text and the stored selection are both its shortcut.
            Assert.Equal(("FZ", "FZ"), (dialog.DocumentTypesSelectionText, dialog.DocumentTypesSelection));

            // As the view does on confirmation; the buffer's document 3 shows only with the buffer.
            var cardIndex = this.host.Resolve<DocumentsWithoutSettlementCardIndexViewModel>();
            Assert.IsType<DocumentsWithoutSettlementCardIndexTopPluginViewModel>(cardIndex.TopPlugin);
            var parameters = new DocumentsWithoutSettlementParameters { PeriodFrom = new DateTime(2025, 1, 1), PeriodTo = new DateTime(2025, 5, 31), DocumentTypes = dialog.DocumentTypesSelection };
            cardIndex.SetParams(new Dictionary<string, object> { { "Parameters", parameters } });
            var rows = TestHost.Rows<DocumentsWithoutSettlementCardIndexDTO>(cardIndex);
            // Document 5's 201-2 posting is flagged settled and is therefore left out; document 3
            // is left out because it is in the buffer.
            Assert.Equal(new[] { "FZ 2/2025 202-1-15", "FZ 5/2025 201-1" }, rows.Select(r => r.DocumentNumber + " " + r.Account));
            // The account is split on its dashes into numeric sort keys: "202-1-15" gives 202, 1
            // and 15, and the three unused keys stay 0.
            Assert.Equal(new[] { 202, 1, 15, 0, 0, 0 }, new[] { rows[0].Sort0, rows[0].Sort1, rows[0].Sort2, rows[0].Sort3, rows[0].Sort4, rows[0].Sort5 });

            parameters.WithBuffer = true;
            cardIndex.SetParams(new Dictionary<string, object> { { "Parameters", parameters } });
            // Substring(3, 1) reads the digit after "FZ ", which works only for single-digit ids.
            // Document 3 now appears because buffered documents are included.
            Assert.Equal(new[] { 2, 3, 5 }, TestHost.Rows<DocumentsWithoutSettlementCardIndexDTO>(cardIndex).Select(r => int.Parse(r.DocumentNumber.Substring(3, 1))));
        }

        [Fact]
        public void InAnEarlierYearThePeriodEndsWithTheYear()
        {
            var dialog = TestHost.Start(DocumentsData.Data(currentYearId: 1)).Resolve<DocumentsWithoutSettlementParametersViewModel>();

            // With year 1 current, the default period covers the whole of 2024.
            Assert.Equal(("2024-01", "2024-12"), (dialog.PeriodFrom, dialog.PeriodTo));
        }

        [Fact]
        public void TheTopPluginShowsTheParametersAndAsksForTheDialog()
        {
            var plugin = this.host.Plugin<DocumentsWithoutSettlementCardIndexDTO, DocumentsWithoutSettlementCardIndexTopPluginViewModel>();
            int opened = 0;
            plugin.OpenParametersRequested += (s, e) => opened++;

            plugin.SetParametersToTopMenu("2025-01", "2025-05", "PK,FZ,FS,KP", true);
            // Unlike the correspondence plug-in, this one joins with commas and marks a cut list
            // with ", ...". The buffer flag is shown as given.
            Assert.Equal(("od 2025-01 do 2025-05", "PK,FZ,FS, ...", true), (plugin.ActualPeriodText, plugin.ActualDocumentsTypeText, plugin.ShowWithBuffer));

            // Empty texts keep the ones shown.
            plugin.SetParametersToTopMenu(null, "2025-06", "", false);
            plugin.OpenParametersDialogCommand.Execute(null);
            Assert.Equal(("od 2025-01 do 2025-05", "PK,FZ,FS, ...", false, 1), (plugin.ActualPeriodText, plugin.ActualDocumentsTypeText, plugin.ShowWithBuffer, opened));
        }
    }
}
