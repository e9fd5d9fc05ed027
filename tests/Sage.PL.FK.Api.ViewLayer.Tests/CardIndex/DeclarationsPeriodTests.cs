/*
 * Checks the declarations' period chosen in the quick filter dialog. The choose-period view model
 * sits in the quick filter frame, applying the frame publishes a FilterAppliedEvent for
 * declarations, and the filter text service names the chosen period. Years are chosen by id; in
 * the test data id 1 is 2024 and id 2 is 2025.
 */
using System.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel.CardIndexFilters;
using Sage.PL.FK.Api.ViewLayer.ViewModels.Dialogs;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.CardIndex
{
    /// <summary>
    /// The declarations' period: its text and the quick filter dialog that chooses it.
    /// </summary>
    public class DeclarationsPeriodTests
    {
        private readonly IContainerProvider host = TestHost.Start();

        [Fact]
        public void ApplyingAYearOrAllYearsFiltersTheDeclarationsAndNamesThePeriod()
        {
            var text = this.host.Resolve<IDeclarationsCardIndexFilterTextService>();
            var filters = this.host.Published<FilterAppliedEvent<DeclarationsCardIndexDTO>>();
            var frame = this.host.Resolve<CardIndexQuickFilterFrameViewModel>();
            var period = this.host.Resolve<DeclarationsChoosePeriodViewModel>();
            frame.FilterSearchComponentVm = period;
            // Before any filter is applied, the period text is "---".
            Assert.Equal("---", text.GetActualPeriodText());

            // The years newest first, the current year chosen.
            Assert.Equal(new[] { "2025", "2024" }, period.FinancialYears.Select(y => y.Name));
            Assert.Equal(2, period.SelectedYear);

            period.SelectedYear = 1;
            frame.ApplyCommand.Execute(null);
            Assert.Equal("2024", text.GetActualPeriodText());
            // A year filter spans the whole calendar year and also keeps declarations whose
            // PeriodDate is null; Single requires that the one apply published exactly one event.
            Assert.Equal("([PeriodDate] >= #2024-01-01# And [PeriodDate] <= #2024-12-31# Or [PeriodDate] Is Null)", filters.Single().FilterString);

            period.AllYears = true;
            period.SelectedChoice = false;
            frame.ApplyCommand.Execute(null);
            Assert.Equal("Wszystkie lata", text.GetActualPeriodText());
            // The all-years filter has no PeriodDate condition; a null filter string counts as
            // empty here.
            Assert.DoesNotContain("PeriodDate", filters.Last().FilterString ?? string.Empty);
            // The filter manager's model records the all-years choice.
            Assert.True(this.host.Resolve<IDeclarationsCardIndexFilterManager>().ActualFilterModel.PeriodAllYears);
        }

        [Fact]
        public void WhenTheCurrentYearIsNoFinancialYearTheNewestYearIsChosen()
        {
            // Year id 9 is not among the financial years, so id 2, the newest, is chosen, and the
            // side bar entry covers 2025.
            var host = TestHost.Start(TestHost.Data(currentYearId: 9));

            Assert.Equal(2, host.Resolve<DeclarationsChoosePeriodViewModel>().SelectedYear);
            Assert.Equal("([PeriodDate] >= #2025-01-01# And [PeriodDate] <= #2025-12-31# Or [PeriodDate] Is Null)", host.Resolve<IDeclarationsCardIndexFilterManager>().CreateSideBarEntryString());
        }
    }
}
