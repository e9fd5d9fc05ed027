/*
 * Checks the declarations card index on the EDPData company. The tests cover a reload after a
 * declaration is saved, the period filter from the choose-period dialog, the link check of
 * IDeclarationsUIService, and the top plug-in that merges the period into side-bar filters. Each
 * test has its own host. The filter events the code publishes are collected through
 * host.Published, and the plug-in test always reads the last one.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.CardIndexFilters;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Sage.PL.FK.Api.ViewLayer.ViewModels.Dialogs;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Declarations
{
    /// <summary>
    /// The declarations card index, its top plug-in and the link of a declaration.
    /// </summary>
    public class DeclarationsCardIndexTests
    {
        /// <summary>
        /// A new host per test, so declaration 2 edited in one test keeps its original period in
        /// the others.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start(EDPData.Data());

        [Fact]
        public void TheCardIndexReloadsWhenADeclarationIsEdited()
        {
            // Resolved before the update, so its source's Reloaded event can be counted.
            var viewModel = this.host.Resolve<DeclarationsCardIndexViewModel>();
            int reloads = 0;
            ((CardIndexQueryableSource)viewModel.Source).Reloaded += (s, e) => reloads++;

            var declarations = this.host.Resolve<IDeclarationsService>();
            // Saving declaration 2 through the service must reload the card index exactly once and
            // store the new period.
            declarations.Update(new DeclarationsCardIndexDTO { Id = 2, PatternDeclarationName = "VAT-7", Period = "2026-01" }, true);

            Assert.Equal(1, reloads);
            Assert.Equal("2026-01", declarations.ReadDeclaration(2).Period);
        }

        [Fact]
        public void TheCardIndexShowsTheDeclarationsOfThePeriodChosen()
        {
            var viewModel = this.host.Resolve<DeclarationsCardIndexViewModel>();
            // From here on this list holds every filter published for declaration rows.
            var filters = this.host.Published<FilterAppliedEvent<DeclarationsCardIndexDTO>>();
            var frame = this.host.Resolve<CardIndexQuickFilterFrameViewModel>();
            frame.FilterSearchComponentVm = this.host.Resolve<DeclarationsChoosePeriodViewModel>();
            // Applying the frame with the period dialog as its search component publishes that
            // dialog's current-year filter.
            frame.ApplyCommand.Execute(null);

            // The host's card index reloads with the filter its period dialog publishes: the current year 2025.
            viewModel.OnFilterStringChanged(filters.Single().FilterString);
            // Only declaration 2 falls in the current year; declaration 1's period is in the year
            // before.
            Assert.Equal(new[] { 2 }, TestHost.Rows<DeclarationsCardIndexDTO>(viewModel).Select(d => d.Id));
        }

        [Fact]
        public void ADeclarationIsLinkedOnlyWhenItMeetsTheLinkCriteria()
        {
            var declarations = this.host.Resolve<IDeclarationsUIService>();
            var messages = (ShowMessage)this.host.Resolve<IShowMessage>();

            // The criteria string is checked against the declaration's own fields; declaration 1
            // is a CIT-8, so it passes.
            Assert.True(declarations.ValidateDeclarationUse(1, "[PatternDeclarationName] = 'CIT-8'"));
            // Null criteria accept any existing declaration.
            Assert.True(declarations.ValidateDeclarationUse(2, null));
            Assert.Empty(messages.Messages);
            // Declaration 2 is a VAT-7, so the CIT-8 criteria fail.
            Assert.False(declarations.ValidateDeclarationUse(2, "[PatternDeclarationName] = 'CIT-8' And [Period] = '2026-01'"));
            // Id 9 names no declaration and fails too.
            Assert.False(declarations.ValidateDeclarationUse(9, null));
            // Each of the two failures shows one message; the passes show none.
            Assert.Equal(2, messages.Messages.Count);
        }

        [Fact]
        public void TheTopPluginNamesThePeriodAndMergesItIntoTheSideBarFilter()
        {
            var plugin = this.host.Attach(this.host.Plugin<DeclarationsCardIndexDTO, DeclarationsCardIndexTopPluginViewModel>());
            var signals = plugin.SignalManager;
            var filters = this.host.Published<FilterAppliedEvent<DeclarationsCardIndexDTO>>();
            // Before any side-bar filter, the period text is ---.
            Assert.Equal("---", plugin.ActualPeriodText);

            // The side bar's first filter starts the current year's period; later filters get it appended.
            const string period = "([PeriodDate] >= #2025-01-01# And [PeriodDate] <= #2025-12-31# Or [PeriodDate] Is Null)";
            // The first published filter is the period alone, without the CIT-8 text, and the
            // period text becomes the year.
            signals.Publish(new SideBarFilterChangedEvent(plugin, "[PatternDeclarationName] = 'CIT-8'"));
            Assert.Equal(period, filters.Last().FilterString);
            Assert.Equal("2025", plugin.ActualPeriodText);

            var changed = new SideBarFilterChangedEvent(plugin, "[PatternDeclarationName] = 'CIT-8'");
            signals.Publish(changed);
            // The joined string has no space before And, exactly as asserted, and is also written
            // back into the event's Text, so the side bar holds the merged filter.
            Assert.Equal("[PatternDeclarationName] = 'CIT-8'And " + period, filters.Last().FilterString);
            Assert.Equal(filters.Last().FilterString, changed.Text);

            // A side-bar filter naming the period wins; an emptied side bar leaves the period alone.
            signals.Publish(new SideBarFilterChangedEvent(plugin, "[PeriodDate] > #2025-06-01#"));
            Assert.Equal("[PeriodDate] > #2025-06-01#", filters.Last().FilterString);
            // Besides passing through unchanged, a filter on PeriodDate resets the period text to
            // ---.
            Assert.Equal("---", plugin.ActualPeriodText);
            signals.Publish(new SideBarFilterChangedEvent(plugin, string.Empty));
            Assert.Equal(period, filters.Last().FilterString);
            // One published filter per side-bar change, four in all.
            Assert.Equal(4, filters.Count);

            plugin.Dispose();
            // After Dispose, the filter manager resolved from the host has a null filter string.
            Assert.Null(this.host.Resolve<IDeclarationsCardIndexFilterManager>().ActualFilterModel.FilterString);
        }
    }
}
