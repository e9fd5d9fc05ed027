/*
 * Checks the EU export limits dialog on a host started with two limits and a login service whose
 * current user can be swapped. The test covers Cancel, Apply, and the saving and restoring of
 * layout and window size.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Dialogs
{
    /// <summary>
    /// The EU export limits dialog.
    /// </summary>
    public class EUExportLimitsTests
    {
        [Fact]
        public void TheLimitsAreShownCancelKeepsTheSavedOnesApplySavesTheEditAndTheLayoutIsKeptPerUser()
        {
            var data = TestHost.Data();
            data.EUExportLimits = new List<EUExportLimit> { new EUExportLimit { Symbol = "DE", Nazwa = "Niemcy", Limit = 100000m }, new EUExportLimit { Symbol = "FR", Nazwa = "Francja", Limit = 35000m } };
            // User 7 owns the layout and window size saved below.
            var login = new LoginService { CurrentUser = new User { Id = 7 } };
            var host = TestHost.Start(data, login);
            var dialog = host.Resolve<EUExportLimitsViewModel>();
            Assert.Equal(new[] { "DE", "FR" }, dialog.Source.Select(l => l.Symbol));
            dialog.Source[0].Limit = 150000m;

            int closed = 0;
            // Counts closings: once on cancel, then once more on apply.
            dialog.CloseView = new DelegateCommand(() => closed++);
            dialog.CancelEditCmd.Execute(null);
            Assert.Equal((MessageResult.Cancel, 1), (dialog.DialogResult, closed));
            // A new dialog still reads the saved 100000, so Cancel dropped the edit to 150000.
            Assert.Equal(100000m, host.Resolve<EUExportLimitsViewModel>().Source[0].Limit);
            dialog.ApplyCmd.Execute();
            Assert.Equal((MessageResult.OK, 2), (dialog.DialogResult, closed));
            // After Apply a new dialog reads 150000.
            Assert.Equal(150000m, host.Resolve<EUExportLimitsViewModel>().Source[0].Limit);

            dialog.SaveDefaultLayoutSettings("<Layout />", "EUExportLimitsView", "GridView");
            dialog.SaveDefaultWindowSizeSettings("<WindowSettings />", "EUExportLimitsView");
            Assert.Equal("<Layout />", host.Resolve<EUExportLimitsViewModel>().RestoreLastUsedLayoutSettings("EUExportLimitsView", "GridView"));
            Assert.Equal("<WindowSettings />", host.Resolve<EUExportLimitsViewModel>().RestoreDefaultWindowSizeSettings("EUExportLimitsView"));
            login.CurrentUser = new User { Id = 8 };
            // User 8 saved nothing under the same view and grid, so the restore gives an empty
            // string.
            Assert.Equal(string.Empty, host.Resolve<EUExportLimitsViewModel>().RestoreLastUsedLayoutSettings("EUExportLimitsView", "GridView"));
        }
    }
}
