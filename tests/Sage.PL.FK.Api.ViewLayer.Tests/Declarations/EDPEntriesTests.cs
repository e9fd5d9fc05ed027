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
    public class EDPEntriesTests
    {
        private readonly IContainerProvider host = TestHost.Start(EDPData.Data());

        private List<EDPEntryCardIndexDTO> Entries => this.host.Resolve<CompanyData>().EDPEntries;

        private ShowMessageService Messages => (ShowMessageService)this.host.Resolve<IShowMessage>();

        [Fact]
        public void TheCurrentEntryIsTheContextUntilTheFilterChanges()
        {
            var viewModel = this.host.Resolve<EDPEntriesCardIndexViewModel>();
            var grid = new SelectedRows();
            viewModel.SelectionViewModel = grid;
            Assert.False(viewModel.HasEDPContext);
            Assert.Equal(0, viewModel.GetEDPContext().Id);

            viewModel.SetEDPContext(this.Entries[0]);
            using (new CardIndexLayoutUpdateScope())
            {
                viewModel.OnFilterStringChanged("[Amount] > 0");
            }

            Assert.Same(this.Entries[0], viewModel.GetEDPContext());
            viewModel.OnFilterStringChanged("[Amount] > 0");
            Assert.False(viewModel.HasEDPContext);
            Assert.Equal(SelectionStatus.ClearSelection, grid.SelectionStatus);
            Assert.Equal("[Amount] > 0", ((CardIndexQueryableSource)viewModel.Source).FilterString);
        }

        [Fact]
        public void TheBottomPluginSumsAllAndTheSelectedEntries()
        {
            var plugin = (EDPEntriesCardIndexBottomPluginViewModel)this.host.Resolve<ICardIndexPlugin<EDPEntryCardIndexDTO>>(nameof(EDPEntriesCardIndexBottomPluginViewModel));
            var grid = new SelectedRows { Ids = { 1, 2, 3 } };
            plugin.SelectionViewModel = grid;
            plugin.IgnoreRefreshing = false;

            plugin.CardIndexFilterChanged();
            Assert.Equal(532m.ToString("N"), TestHost.Eventually(() => plugin.AllNetValue, v => v != "Wczytywanie..."));
            Assert.Equal((480m.ToString("N"), 32m.ToString("N"), 3), (plugin.AllAutomaticValue, plugin.AllDocumentValue, TestHost.Eventually(() => plugin.AllCount, v => v == 3)));

            grid.Ids.Remove(3);
            grid.Raise(SelectionStatus.RowsSelected);
            Assert.Equal(32m.ToString("N"), TestHost.Eventually(() => plugin.SelectedNetValue, v => v != "Wczytywanie..."));
            Assert.Equal((0m.ToString("N"), 2), (plugin.SelectedAutomaticValue, plugin.SelectedCount));

            // A change of the entries' table refreshes both; no selection shows zeros.
            this.Entries.RemoveAll(e => e.Id == 1);
            grid.Raise(SelectionStatus.NoSelection);
            this.host.Resolve<BasUpdateSubscription>().Notify("TABEXC");
            Assert.Equal(1, TestHost.Eventually(() => plugin.AllCount, v => v == 1));
            Assert.Equal("0,00", plugin.SelectedNetValue);
        }

        [Fact]
        public void SettingACategoryCreatesTheRecordsEntriesAndOpensThemInTheList()
        {
            var dialog = this.host.Resolve<EDPEntriesSetCategoryViewModel>();
            Assert.NotEmpty(TestHost.Eventually(() => dialog.SourceCategoryHierarhically, v => v != null));
            dialog.AccountingRecordsID = new List<int> { 1, 3 };
            dialog.CategoryId = (int)EDPCategory.TaxCitIncome;

            Assert.Equal(EDPDeclarationValidationResult.Correct, dialog.ValidateAndSaveEDPEntries());
            dialog.SaveEDPEntriesFromAccountingRecords();
            dialog.SaveLastUsedCategorySettings(dialog.CategoryId);

            var created = this.Entries.Where(e => e.Id > 3).ToList();
            Assert.Equal(new[] { (100m, "201-1", 1), (50m, "201-2", 3) }, created.Select(e => (e.Amount, e.Account, e.IdForSettlement.Value)));
            Assert.All(created, e => Assert.Equal((31, new DateTime(2025, 5, 20)), (e.CategoryId.Value, e.CreationDate.Value)));
            var opened = ((CardIndexFormsNavigator)this.host.Resolve<ICardIndexFormsNavigator>()).Opened.Single();
            Assert.Equal("([DocumentId] IN (0,0) AND [YearId] IN (2,2) AND [IdForSettlement] IN (1,3))", opened.FilterString);
            var pageView = ((TelemetryService)this.host.Resolve<ITelemetryService>()).PageViews.Single();
            Assert.Equal(("Dodawanie wpisu EDP", "Dochód estońskiego CIT"), (pageView.Key, pageView.Value["Category"]));
            Assert.Equal(31, this.host.Resolve<EDPEntriesSetCategoryViewModel>().LastUsedCategory);
        }

        [Fact]
        public void TheCategoryAndTheDeclarationFieldOfTheEntriesAreChecked()
        {
            var dialog = this.host.Resolve<EDPEntriesSetCategoryViewModel>();
            dialog.AccountingRecordsID = new List<int> { 2 };
            EDPDeclarationValidationResult Check(int category, int field = 0)
            {
                dialog.CategoryId = category;
                dialog.DeclarationField = field;
                return dialog.ValidateAndSaveEDPEntries();
            }

            Assert.Equal(EDPDeclarationValidationResult.IncorrectCategory, Check(0));
            Assert.Equal(EDPDeclarationValidationResult.IncorrectCategory, Check(-3));
            Assert.Equal(EDPDeclarationValidationResult.Correct, Check((int)EDPCategory.TaxAdvancePayment, 10));
            Assert.True(dialog.IsDeclarationCategory);
            Assert.Equal(1, dialog.EDPEntryDTOList.Single().DeclarationId);
            Assert.Equal(EDPDeclarationValidationResult.CalculatedField, Check((int)EDPCategory.TaxAdvancePayment, 12));
            Assert.Equal(EDPDeclarationValidationResult.ForbiddenField, Check((int)EDPCategory.TaxAdvancePayment, 14));
            Assert.Equal(EDPDeclarationValidationResult.NoViewFieldInSelectedDeclaration, Check((int)EDPCategory.TaxAdvancePayment, 99));

            // A record of 2024, before the pattern: no declaration for its period.
            this.host.Resolve<CompanyData>().AccountingRecords.Add(new AccountingRecordsCardIndexDTO { Id = 9, YearId = 1, PeriodDate = new DateTime(2024, 6, 1), Account = "201" });
            dialog.AccountingRecordsID = new List<int> { 2, 9 };
            Assert.Equal(EDPDeclarationValidationResult.NoDeclaration, Check((int)EDPCategory.TaxAdvancePayment, 12));
        }
    }
}
