/*
 * Exercises the accounts correspondence screens against the company from DocumentsData. The
 * parameters dialog is validated and saved. Its checked accounts and document type selection then
 * fill an AccountsCorrespondenceParameters that the card index loads, and a freshly resolved
 * dialog is restored from those same parameters. xUnit builds a new class instance for each test,
 * so each test starts from its own container and selections never carry over. The second test
 * drives only the top plug-in, checking the texts it formats from plain strings and the two events
 * it raises.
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
    /// The accounts correspondence: its parameters dialog, card index and top plug-in.
    /// </summary>
    public class AccountsCorrespondenceTests
    {
        private readonly IContainerProvider host = TestHost.Start(DocumentsData.Data());

        [Fact]
        public void TheDialogValidatesAndSavesAndTheCardIndexReadsTheDocumentsOfItsParameters()
        {
            var dialog = this.host.Resolve<AccountsCorrespondenceParametersViewModel>();
            var errors = new List<string>();
            bool? closed = null;
            // Every message of each ErrorOccurred is collected, so one failed save can be checked
            // for all its numbered messages at once; closed stays null until the dialog closes.
            dialog.ErrorOccurred += (s, e) => errors.AddRange(e.MessageList.Select(m => m.Message));
            dialog.CloseDialogAction = result => closed = result;
            dialog.ClosePopupAction = () => { };
            // The defaults are every document type and the months January to May 2025.
            Assert.Equal(("Wszystkie", "2025-01", "2025-05"), (dialog.DocumentTypesSelectionText, dialog.PeriodFrom, dialog.PeriodTo));
            // Only 401 and 402 are offered as source accounts; 401 carries its name from
            // DocumentsData.AccountNames, while 402 has none and shows empty brackets.
            Assert.Equal(new[] { "401  [Materiały]", "402  []" }, dialog.FromAccountsSource.Where(a => !a.IsRoot).Select(a => a.Name));
            Assert.Equal(new[] { "501", "550", "640" }, dialog.ToAccountsSource.Where(a => !a.IsRoot).Select(a => a.Shortcut));

            // A start after the end, with neither account field filled, yields three numbered
            // messages from a single Save.
            dialog.PeriodFrom = "2025-06";
            dialog.Save();
            Assert.Equal(new[] { "1. Początek okresu nie może być późniejszy niż koniec okresu.", "2. Pole 'Z kont' nie może być puste.", "3. Pole 'Na konta' nie może być puste." }, errors);

            // Target accounts of two groups (the tree marks both groups partly selected) are refused.
            dialog.PeriodFrom = "2025-01";
            dialog.FromAccountsSource.Where(a => !a.IsRoot).ToList().ForEach(a => a.IsSelected = true);
            // Checks in the tree take effect only when ApplyDropCommand is run with the name of
            // the selection text property.
            dialog.ApplyDropCommand.Execute("FromAccountsSelectionText");
            // 501 and 640 are checked even though they sit under different group nodes, which is
            // the case the save must refuse.
            dialog.ToAccountsSource.Where(a => a.Shortcut == "501" || a.Shortcut == "640").ToList().ForEach(a => a.IsSelected = true);
            dialog.ToAccountsSource.Where(a => a.Id == -2 || a.Id == -3).ToList().ForEach(a => a.IsSelected = null);
            dialog.ApplyDropCommand.Execute("ToAccountsSelectionText");
            errors.Clear();
            dialog.Save();
            Assert.Equal(new[] { "1. W polu 'Na konta' można wybrać konta tylko w ramach jednego zespołu." }, errors);
            // A save that reports errors leaves the dialog open.
            Assert.Null(closed);

            // Clearing 640 with its group and fully checking 550 with group -2 leaves both targets
            // in one group, so the next save passes.
            dialog.ToAccountsSource.Where(a => a.Shortcut == "640" || a.Id == -3).ToList().ForEach(a => a.IsSelected = false);
            dialog.ToAccountsSource.Where(a => a.Shortcut == "550" || a.Id == -2).ToList().ForEach(a => a.IsSelected = true);
            errors.Clear();
            dialog.Save();
            Assert.Empty(errors);
            Assert.True(closed);
            // The saved texts are comma-joined shortcuts; of the four definitions the dialog
            // offers only PK and FZ, so "Wszystkie" is saved as both.
            Assert.Equal(("401,402", "501,550", "PK,FZ"), (dialog.FromAccountsCheckedText, dialog.ToAccountsCheckedText, dialog.DocumentTypesSelection));

            // As the view does on confirmation: the card index gets the parameters; document 4 lies after the period.
            var cardIndex = this.host.Resolve<AccountsCorrespondenceCardIndexViewModel>();
            Assert.IsType<AccountsCorrespondenceCardIndexTopPluginViewModel>(cardIndex.TopPlugin);
            var parameters = new AccountsCorrespondenceParameters
            {
                PeriodFrom = new DateTime(2025, 1, 1), PeriodTo = new DateTime(2025, 5, 31), DocumentTypes = dialog.DocumentTypesSelection,
                SourceAccounts = dialog.FromAccountsCheckedText, TargetAccounts = dialog.ToAccountsCheckedText
            };
            cardIndex.SetParams(new Dictionary<string, object> { { "Parameters", parameters } });
            // DebitAmount4 sums the source accounts and DebitAmount5 the target accounts. Document
            // 1 gives 100 against 60+40, a difference of 0; document 2 gives 50 against 30,
            // leaving 20; document 3 gives 20 against nothing, because 640 is not a target.
            Assert.Equal(new[] { (1, 100m, 100m, 0m), (2, 50m, 30m, 20m), (3, 20m, 0m, 20m) }, TestHost.Rows<AccountsCorrespondenceCardIndexDTO>(cardIndex).Select(r => (r.Id, r.DebitAmount4, r.DebitAmount5, r.DebitDifference)));

            // The value 1 keeps only rows whose difference is not zero, here documents 2 and 3.
            parameters.ShowDocumentsWithDifference = 1;
            cardIndex.SetParams(new Dictionary<string, object> { { "Parameters", parameters } });
            Assert.Equal(new[] { 2, 3 }, TestHost.Rows<AccountsCorrespondenceCardIndexDTO>(cardIndex).Select(r => r.Id));

            // Opened again, the dialog shows the parameters in force.
            var reopened = this.host.Resolve<AccountsCorrespondenceParametersViewModel>();
            // The new dialog gets its checks only from the comma-joined shortcuts in the
            // parameters, not from the first dialog's tree objects.
            reopened.SetParameters(parameters);
            Assert.Equal(new bool?[] { true, true, true }, reopened.FromAccountsSource.Select(a => a.IsSelected));
            Assert.Equal(new bool?[] { false, true, false, true, true, false }, reopened.ToAccountsSource.Select(a => a.IsSelected));
            Assert.Equal("2025-05", reopened.PeriodTo);
        }

        [Fact]
        public void TheTopPluginShowsTheParametersAndRaisesItsEvents()
        {
            var plugin = this.host.Plugin<AccountsCorrespondenceCardIndexDTO, AccountsCorrespondenceCardIndexTopPluginViewModel>();
            int opened = 0;
            bool? difference = null;
            plugin.OpenParametersRequested += (s, e) => opened++;
            plugin.ShowDocumentsWithDifferenceChanged += (s, value) => difference = value;

            // Four document types are passed so that the shortened form of the type text is used.
            plugin.SetParametresToTopMenu("2025-01", "2025-05", "PK,FZ,FS,KP", "401,402", "501");
            plugin.OpenParametersDialogCommand.Execute(null);
            plugin.ShowDocumentsWithDifference = true;

            // The period is wrapped as "od … do …". Types are joined with "; " up to three, and
            // "[...]" marks that more were given. The account texts pass through unchanged.
            Assert.Equal(("od 2025-01 do 2025-05", "PK; FZ; FS; [...]", "401,402", "501"), (plugin.ActualPeriodText, plugin.ActualDocumentsTypeText, plugin.FromAccountsText, plugin.ToAccountsText));
            // One command run raises exactly one request, and setting the flag passes the new
            // value with the change event.
            Assert.Equal((1, true), (opened, difference));
        }
    }
}
