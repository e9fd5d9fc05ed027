/*
 * Tests the declarations filter manager, which builds filter strings from a
 * DeclarationsFilterModel and keeps its state in ActualFilterModel. A period condition on
 * [PeriodDate] also lets rows with no period through. The condition is joined after any earlier
 * filter taken from HistoryFilters. Building a filter writes back to the model: the quarter start
 * date, the period part, the full filter and the side-bar flag. The last used period is saved for
 * the current user and loaded by the next manager resolved for that user.
 */
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.Models;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer.Manager;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Manager
{
    public class DeclarationsCardIndexFilterManagerTests
    {
        /// <summary>
        /// The expected condition for the whole of 2025. Rows with a null PeriodDate pass too.
        /// </summary>
        private const string Year2025 = "([PeriodDate] >= #2025-01-01# And [PeriodDate] <= #2025-12-31# Or [PeriodDate] Is Null)";

        [Fact]
        public void FilterStartsAtTheQuarterAndKeepsAnEarlierFilter()
        {
            var manager = TestHost.Start().Resolve<IDeclarationsCardIndexFilterManager>();
            var model = new DeclarationsFilterModel
            {
                PeriodBeginDate = new DateTime(2025, 5, 10),
                PeriodEndDate = new DateTime(2025, 6, 30),
                HistoryFilters = new List<string> { "[Status] = 1", null }
            };

            // The begin date 2025-05-10 is moved to the start of its quarter, 2025-04-01, and
            // written back to the model. The null history entry adds nothing. The "[Status] = 1"
            // entry is wrapped in parentheses and joined with "And".
            string filter = manager.CreateFilterString(model);

            const string period = "([PeriodDate] >= #2025-04-01# And [PeriodDate] <= #2025-06-30# Or [PeriodDate] Is Null)";
            Assert.Equal("([Status] = 1) And " + period, filter);
            Assert.Equal(new DateTime(2025, 4, 1), model.PeriodBeginDate);
            Assert.Equal("And " + period, model.PeriodActualString);
            Assert.Equal(filter, model.FilterString);
            Assert.True(model.SideBarFilterApplied);

            // The next period replaces the previous condition and keeps the rest.
            model.HistoryFilters = new List<string> { model.FilterString };
            model.PeriodBeginDate = new DateTime(2025, 1, 1);
            model.PeriodEndDate = new DateTime(2025, 12, 31);
            // The history now holds the whole previous filter. Its old period part is removed and
            // the remainder "([Status] = 1) " is wrapped again, trailing space included, before
            // the new year condition.
            Assert.Equal("(([Status] = 1) ) And " + Year2025, manager.CreateFilterString(model));

            model.HistoryFilters = new List<string> { "[Status] = 1" };
            model.PeriodAllYears = true;
            // With PeriodAllYears, no period condition is added. The history filter is returned
            // without parentheses and the period part is cleared.
            Assert.Equal("[Status] = 1", manager.CreateFilterString(model));
            Assert.Equal(string.Empty, model.PeriodActualString);
        }

        [Fact]
        public void SideBarEntryIsTheCurrentYearUnlessAFilterNamesThePeriod()
        {
            var manager = TestHost.Start().Resolve<IDeclarationsCardIndexFilterManager>();

            // By default the side-bar entry is the 2025 condition, and building it marks the model
            // as having the year 2025 selected.
            Assert.Equal(Year2025, manager.CreateSideBarEntryString());
            Assert.True(manager.ActualFilterModel.PeriodSelected);
            Assert.Equal("2025", manager.ActualFilterModel.PeriodYear);

            manager.ActualFilterModel.FilterString = "[PeriodDate] > #2025-03-01#";
            // A filter string that already holds its own [PeriodDate] condition is returned as it
            // is and marked as a custom period filter.
            Assert.Equal("[PeriodDate] > #2025-03-01#", manager.CreateSideBarEntryString());
            Assert.True(manager.ActualFilterModel.PeriodCustomFilterApplied);
        }

        [Fact]
        public void LastUsedPeriodIsSavedAndRestoredPerUser()
        {
            var login = new LoginService { CurrentUser = new User { Id = 7 } };
            var container = TestHost.Start(login: login);
            // The concrete class is resolved so that the test can reach ActualFilterModel and
            // SaveLastUsedPeriodFilterModel. Each Resolve is expected to build a new manager that
            // loads the saved model for the current user.
            var manager = container.Resolve<DeclarationsCardIndexFilterManager>();
            manager.ActualFilterModel = new DeclarationsFilterModel { PeriodSelected = true, PeriodYear = "2024", PeriodBeginDate = new DateTime(2024, 1, 1), FilterString = "[Kind] = 2", HistoryFilters = new List<string> { "x" } };

            manager.SaveLastUsedPeriodFilterModel();

            var restored = container.Resolve<DeclarationsCardIndexFilterManager>().ActualFilterModel;
            Assert.True(restored.PeriodSelected);
            Assert.Equal("2024", restored.PeriodYear);
            Assert.Equal(new DateTime(2024, 1, 1), restored.PeriodBeginDate);
            // The period settings survive the save, but HistoryFilters comes back empty.
            Assert.Empty(restored.HistoryFilters);
            // A saved period that names no period condition is applied as it is.
            Assert.Equal("[Kind] = 2", container.Resolve<DeclarationsCardIndexFilterManager>().CreateSideBarEntryString());

            login.CurrentUser = new User { Id = 8 };
            // A different user has no saved period, so the loaded model does not mark a period as
            // selected.
            Assert.False(container.Resolve<DeclarationsCardIndexFilterManager>().ActualFilterModel.PeriodSelected);
        }
    }
}
