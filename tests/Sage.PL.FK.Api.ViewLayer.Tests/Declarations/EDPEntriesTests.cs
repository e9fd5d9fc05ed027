/*
 * Exercises the EDP entries features on the EDPData company. This covers the card index's context
 * and filter, the bottom plug-in's sums, and the set-category and edit-entry windows with their
 * validation. It also covers the copy and delete commands and the export of exchange-rate
 * differences to PDF. Tests read and change the host's CompanyData through Entries, so saves and
 * removals show up both ways, and they answer questions by setting Answer on the resolved
 * ShowMessage and PopupUIService. Values that load in the background are read through
 * TestHost.Eventually with a predicate the settled value must meet. The Collection attribute keeps
 * xUnit from running this class in parallel with others in the same collection that use the static
 * ExportDataHelper.SavePath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Prism.Ioc;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.Dictionaries.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Services;
using Sage.PL.FK.Api.ViewLayer.Tests.CardIndex;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using UglyToad.PdfPig;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Declarations
{
    /// <summary>
    /// The EDP entries card index, its bottom plug-in and commands, the set category and edit entry windows and the export.
    /// </summary>
    [Collection("ExportDataHelper.SavePath")]
    public class EDPEntriesTests
    {
        /// <summary>
        /// A new host per test, so deletions and new entries do not leak between tests.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(EDPData.Data());

        /// <summary>
        /// The host's own entry list, so the tests' removals reach the plug-in and services, and
        /// saved entries appear here.
        /// </summary>
        private List<EDPEntryCardIndexDTO> Entries => this.host.Resolve<CompanyData>().EDPEntries;

        /// <summary>
        /// Cast to the host's ShowMessage to set the answer to questions and read the messages
        /// shown.
        /// </summary>
        private ShowMessage Messages => (ShowMessage)this.host.Resolve<IShowMessage>();

        [Fact]
        public void TheCurrentEntryIsTheContextUntilTheFilterChanges()
        {
            var viewModel = this.host.Resolve<EDPEntriesCardIndexViewModel>();
            var grid = new SelectedRows();
            viewModel.SelectionViewModel = grid;
            Assert.False(viewModel.HasEDPContext);
            // Without a context the view model reports none and returns an empty entry with id 0.
            Assert.Equal(0, viewModel.GetEDPContext().Id);

            viewModel.SetEDPContext(this.Entries[0]);
            // Inside a layout update scope the filter change keeps the context; the same change
            // outside one clears the context and the grid selection.
            using (new CardIndexLayoutUpdateScope())
            {
                viewModel.OnFilterStringChanged("[Amount] > 0");
            }

            Assert.Same(this.Entries[0], viewModel.GetEDPContext());
            viewModel.OnFilterStringChanged("[Amount] > 0");
            Assert.False(viewModel.HasEDPContext);
            Assert.Equal(SelectionStatus.ClearSelection, grid.SelectionStatus);
            Assert.Equal("[Amount] > 0", ((CardIndexQueryableSource)viewModel.Source).FilterString);
            // The filter reaches the source unchanged and keeps entries 1 and 3, the two positive
            // amounts, 40 and 500.
            Assert.Equal(new[] { 1, 3 }, TestHost.Rows<EDPEntryCardIndexDTO>(viewModel).Select(e => e.Id));
        }

        [Fact]
        public void TheBottomPluginSumsAllAndTheSelectedEntries()
        {
            var plugin = this.host.Plugin<EDPEntryCardIndexDTO, EDPEntriesCardIndexBottomPluginViewModel>();
            // All three entries start selected.
            var grid = new SelectedRows { Ids = { 1, 2, 3 } };
            plugin.SelectionViewModel = grid;
            plugin.IgnoreRefreshing = false;

            plugin.CardIndexFilterChanged();
            // Over all entries: net 40 - 8 + 500 = 532, automatic 480 from entry 3 alone, document
            // 32, count 3. The wait ends once the count is 3 and no value still reads the loading
            // text.
            Assert.Equal((532m.ToString("N"), 480m.ToString("N"), 32m.ToString("N"), 3), TestHost.Eventually(() => (plugin.AllNetValue, plugin.AllAutomaticValue, plugin.AllDocumentValue, plugin.AllCount), v => v.AllCount == 3 && !v.ToString().Contains("Wczytywanie...")));

            grid.Ids.Remove(3);
            // With entry 3 dropped from the selection, entries 1 and 2 give net 40 - 8 = 32 and
            // automatic 0, since neither has an automatic amount.
            grid.Raise(SelectionStatus.RowsSelected);
            Assert.Equal((32m.ToString("N"), 0m.ToString("N"), 2), TestHost.Eventually(() => (plugin.SelectedNetValue, plugin.SelectedAutomaticValue, plugin.SelectedCount), v => !v.ToString().Contains("Wczytywanie...")));

            // A change of the entries' table refreshes both; no selection shows zeros.
            this.Entries.RemoveAll(e => e.Id == 1);
            grid.Raise(SelectionStatus.NoSelection);
            this.host.Resolve<BasUpdateSubscription>().Notify("TABEXC");
            // The literal "0,00" assumes a current culture with a decimal comma, unlike the
            // N-formatted values above.
            Assert.Equal((1, "0,00"), TestHost.Eventually(() => (plugin.AllCount, plugin.SelectedNetValue), v => v == (1, "0,00")));
        }

        [Fact]
        public void SettingACategoryCreatesTheRecordsEntriesAndOpensThemInTheList()
        {
            var dialog = this.host.Resolve<EDPEntriesSetCategoryViewModel>();
            // Waits for the category tree to load before the category is chosen.
            Assert.NotEmpty(TestHost.Eventually(() => dialog.SourceCategoryHierarhically, v => v != null));
            dialog.AccountingRecordsID = new List<int> { 1, 3 };
            // TaxCitIncome is stored as category 31, as the created entries show.
            dialog.CategoryId = (int)EDPCategory.TaxCitIncome;

            Assert.Equal(EDPDeclarationValidationResult.Correct, dialog.ValidateAndSaveEDPEntries());
            dialog.SaveEDPEntriesFromAccountingRecords();
            dialog.SaveLastUsedCategorySettings(dialog.CategoryId);

            // New entries get ids above the three from EDPData.
            var created = this.Entries.Where(e => e.Id > 3).ToList();
            // One entry per record, taking its amount and account and pointing back to it through
            // IdForSettlement: record 1 gives 100 on 201-1, record 3 gives 50 on 201-2.
            Assert.Equal(new[] { (100m, "201-1", 1), (50m, "201-2", 3) }, created.Select(e => (e.Amount, e.Account, e.IdForSettlement.Value)));
            // Both carry category 31 and the same creation date from the host.
            Assert.All(created, e => Assert.Equal((31, new DateTime(2025, 5, 20)), (e.CategoryId.Value, e.CreationDate.Value)));
            var opened = ((CardIndexFormsNavigator)this.host.Resolve<ICardIndexFormsNavigator>()).Opened.Single();
            // The list opens filtered to the new entries' records; each IN list holds one value
            // per record, in record order.
            Assert.Equal("([DocumentId] IN (0,0) AND [YearId] IN (2,2) AND [IdForSettlement] IN (1,3))", opened.FilterString);
            var pageView = ((TelemetryService)this.host.Resolve<ITelemetryService>()).PageViews.Single();
            // One page view per save, keyed by the action and carrying the category's name.
            Assert.Equal(("Dodawanie wpisu EDP", "Dochód estońskiego CIT"), (pageView.Key, pageView.Value["Category"]));
            // A new window resolves the remembered category, so SaveLastUsedCategorySettings
            // persists beyond the dialog instance.
            Assert.Equal(31, this.host.Resolve<EDPEntriesSetCategoryViewModel>().LastUsedCategory);

            // A remembered tax advance payment category opens with its declaration field.
            dialog.SaveLastUsedCategorySettings((int)EDPCategory.TaxAdvancePayment);
            var next = this.host.Resolve<EDPEntriesSetCategoryViewModel>();
            Assert.Equal(((int)EDPCategory.TaxAdvancePayment, true), (next.CategoryId, next.IsDeclarationCategory));
        }

        [Fact]
        public void TheCategoryAndTheDeclarationFieldOfTheEntriesAreChecked()
        {
            var dialog = this.host.Resolve<EDPEntriesSetCategoryViewModel>();
            // Only record 2 at first; the checks below resolve it to declaration 1.
            dialog.AccountingRecordsID = new List<int> { 2 };
            // Reuses one dialog, overwriting the category and the field before each validation.
            EDPDeclarationValidationResult Check(int category, int field = 0)
            {
                dialog.CategoryId = category;
                dialog.DeclarationField = field;
                return dialog.ValidateAndSaveEDPEntries();
            }

            // No category and the parent group -3 both give IncorrectCategory.
            Assert.Equal(EDPDeclarationValidationResult.IncorrectCategory, Check(0));
            Assert.Equal(EDPDeclarationValidationResult.IncorrectCategory, Check(-3));
            // A plain pattern field passes and fills EDPEntryDTOList with one entry tied to
            // declaration 1.
            Assert.Equal(EDPDeclarationValidationResult.Correct, Check((int)EDPCategory.TaxAdvancePayment, 10));
            Assert.True(dialog.IsDeclarationCategory);
            Assert.Equal(1, dialog.EDPEntryDTOList.Single().DeclarationId);
            // Each field rule of the pattern has its own result, and 99 is not a field of the
            // pattern.
            Assert.Equal(EDPDeclarationValidationResult.CalculatedField, Check((int)EDPCategory.TaxAdvancePayment, 12));
            Assert.Equal(EDPDeclarationValidationResult.ForbiddenField, Check((int)EDPCategory.TaxAdvancePayment, 14));
            Assert.Equal(EDPDeclarationValidationResult.NoViewFieldInSelectedDeclaration, Check((int)EDPCategory.TaxAdvancePayment, 99));

            // A record of 2024, before the pattern: no declaration for its period.
            this.host.Resolve<CompanyData>().AccountingRecords.Add(new AccountingRecordsCardIndexDTO { Id = 9, YearId = 1, PeriodDate = new DateTime(2024, 6, 1), Account = "201" });
            dialog.AccountingRecordsID = new List<int> { 2, 9 };
            // With record 9 in the list, a missing declaration takes precedence: the field 12 that
            // gave CalculatedField now yields NoDeclaration.
            Assert.Equal(EDPDeclarationValidationResult.NoDeclaration, Check((int)EDPCategory.TaxAdvancePayment, 12));
        }

        [Fact]
        public void EditingAnEntryLoadsItValidatesSavesAndCloses()
        {
            var edit = this.host.Resolve<EditEDPEntryViewModel>();
            // Waits for the category tree first; SetEDPContext then narrows it to the categories
            // of the entry's field.
            TestHost.Eventually(() => edit.SourceCategoryHierarhically, v => v != null);
            var notices = new List<string>();
            // These listeners record property notices, validation results and the close signal.
            edit.PropertyChanged += (s, e) => notices.Add(e.PropertyName);
            var validations = new List<ValidationResultEventArgs>();
            edit.ValidationDone += (s, e) => validations.Add(e);
            bool closed = false;
            edit.EditCancelled += (s, e) => closed = true;

            // Entry 3 goes to field 20 of the pattern, which allows only categories 30 and 31.
            edit.SetEDPContext(this.Entries[2]);
            // The period is the entry's year and month, the year its own, pattern 1 comes through
            // declaration 1, and the category stays 2 as stored.
            Assert.Equal(("2025-03", "2025", 1, 2), (edit.Period, edit.PeriodYear.Name, edit.DeclarationPatternId, edit.CategoryId));
            Assert.Equal(new[] { 30, 31 }, edit.SourceCategoryHierarhically.Select(c => c.ID));
            // The field reads 0 although the entry stores 20, and the category is not flagged as a
            // declaration category.
            Assert.Equal((0, false), (edit.DeclarationField, edit.IsDeclarationCategory));
            Assert.True(edit.IsReadOnlyContractor);
            // The read-only state of the contractor is raised as a property change, not only set.
            Assert.Contains(nameof(edit.IsReadOnlyContractor), notices);

            edit.SaveCommand.Execute(null);
            Assert.False(validations.Single().Result.HasErrors);
            Assert.True(closed);
            var saved = this.Entries.Single(e => e.Id == 3);
            // A valid save closes through EditCancelled and stores the entry with status
            // Oczekujacy, no field, its amount and the host's date.
            Assert.Equal(((int)EDPStatus.Oczekujacy, null, 500m, new DateTime(2025, 5, 20)), (saved.StatusId, saved.DeclarationField, saved.Amount, saved.CreationDate.Value));
        }

        [Fact]
        public void ANewEntryWithErrorsIsNotSavedAndTakesTheChosenContractorAndAttributes()
        {
            var edit = this.host.Resolve<EditEDPEntryViewModel>();
            // The handler cancels the save whenever validation reports errors.
            edit.ValidationDone += (s, e) => e.Cancelled = e.Result.HasErrors;
            bool closed = false;
            edit.EditCancelled += (s, e) => closed = true;
            edit.SetEDPContext(new EDPEntryCardIndexDTO());
            // A blank entry gets an empty period but the current year.
            Assert.Equal(("", "2025"), (edit.Period, edit.PeriodYear.Name));
            // Errors come in this order: the missing category first, then the missing period.
            Assert.Equal(new[] { "Nie wskazano kategorii wpisu.", "Nie wskazano okresu wpisu." }, edit.Validate().Errors);

            edit.SaveCommand.Execute(null);
            Assert.False(closed);
            // Still the three entries from EDPData: nothing was added.
            Assert.Equal(3, this.Entries.Count);

            ((ShellNavigator)this.host.Resolve<IShellNavigator>()).Selections["Contractors"] = new List<object> { 2 };
            edit.ChooseContractorCommand.Execute(null);
            // ContractorNIP takes the contractor's EU evidence number.
            Assert.Equal((2, "Nordhandel GmbH", "DE123456789"), (edit.ContractorId.Value, edit.ContractorName, edit.ContractorNIP));
            edit.ClearContractorCommand.Execute(null);
            Assert.Null(edit.ContractorId);

            ((JPKV7DocumentAttributesUIService)this.host.Resolve<IJPKV7DocumentAttributesUIService>()).Choice = "MPP;TP";
            edit.SetJPK_V7AttributesCommand.Execute(null);
            Assert.Equal("MPP;TP", edit.AttrJpkV7Doc);
        }

        [Fact]
        public void TheCommandsCopyAndDeleteTheCurrentEntry()
        {
            var handler = this.host.Resolve<EDPEntriesUICommandsHandler>();
            var cardIndex = this.host.Resolve<EDPEntriesCardIndexViewModel>();
            int reloads = 0;
            ((CardIndexQueryableSource)cardIndex.Source).Reloaded += (s, e) => reloads++;

            var copy = handler.Copy(3);
            // Copy returns a new entry with id 0 but the source's amount and contractor name; it
            // is not added to the list, which still holds three entries below.
            Assert.Equal((0, 500m, "Północ"), (copy.Id, copy.Amount, copy.ContractorName));

            this.Messages.Answer = MessageResult.No;
            // Answering No to the confirmation deletes nothing and reloads nothing.
            handler.Delete(1, cardIndex);
            Assert.Equal((3, 0), (this.Entries.Count, reloads));
            this.Messages.Answer = MessageResult.Yes;
            // Yes removes entry 1 and reloads the card index once.
            handler.Delete(1, cardIndex);
            Assert.Equal(new[] { 2, 3 }, this.Entries.Select(e => e.Id));
            Assert.Equal(1, reloads);
        }

        [Fact]
        public void TheExchangeRateDifferencesOfThePeriodAreExportedToPdf()
        {
            var popup = (PopupUIService)this.host.Resolve<IPopupUIService>();
            popup.Answer = MessageResult.OK;
            // The popup returns these export parameters: the first quarter with the buffer
            // excluded.
            popup.AnswerData = "<ExportFinancialPeriodParams><PeriodFrom>2025-01-01</PeriodFrom><PeriodTo>2025-03-31</PeriodTo><IncludeBuffer>false</IncludeBuffer></ExportFinancialPeriodParams>";
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            // Static and shared by the collection; set to a unique temporary file before the
            // export.
            ExportDataHelper.SavePath = path;
            // Declines opening the file after the export.
            this.Messages.Answer = MessageResult.No;

            this.host.Resolve<IEDPEntriesExportUIService>().ExportExchangeRateDifferencesForJpkKrPdToPDF();

            // The export finishes in the background; its completion question is the first message
            // shown.
            Assert.Equal("Zakończono eksport danych do PDF.\nCzy chcesz otworzyć plik?", TestHost.Eventually(() => this.Messages.Messages.FirstOrDefault(), m => m != null));
            // The busy state is cleared once the export is done.
            Assert.False(((AppBusyUIService)this.host.Resolve<IAppBusyUIService>()).IsBusy);
            using (var pdf = PdfDocument.Open(path))
            {
                string text = string.Join(" ", pdf.GetPages().Select(p => p.Text));
                Assert.Contains("PK 3", text);
                // Only entry 1 counts, so the total is 40; the page text has no space between the
                // label and the value.
                Assert.Contains("Razem40,00", text);
                // Entry 2 is left out because its record 5 is buffered and the buffer is excluded.
                Assert.DoesNotContain("PK 5", text);
            }

            // Removes the temporary PDF.
            File.Delete(path);
        }
    }
}
