/*
 * Tests the parameter forms of the accounting records, turnovers, per-month turnovers and
 * last-analytical-level card indexes. Each test calls host.Execute with a form name, an operation
 * name and the form's XML, and gets back an OperationResult. Records and Turnovers build that XML
 * with defaults that pass validation, and each test overrides only the fields it needs. Errors
 * strips the form path from the error keys. Validation messages are numbered across all fields of
 * a form, not restarted per field. Update passes the parameters to the form's filter manager,
 * publishes a filter event and stores view settings. Published must be subscribed before the
 * operation runs, so the event is caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Metadata
{
    /// <summary>
    /// The parameter forms of the records, turnovers, per-month and last analytical level card indexes.
    /// </summary>
    public class AccountingParametersFormsTests
    {
        /// <summary>
        /// Default company data; the current accounting year covers 2025, as the date checks below
        /// show.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start();

        /// <summary>
        /// Defaults to account 201, the first quarter of 2025 and amounts 0 to 0, under the fixed
        /// unique id W1 with the buffer off and the financial result on.
        /// </summary>
        private static string Records(string account = "201", string from = "2025-01-01", string to = "2025-03-31", string amountFrom = "0", string amountTo = "0") =>
            TestHost.RecordParameters("W1", account, buffer: false, financialResult: true, componentsBO: true, offsetAccounts: false, from, to, amountFrom, amountTo);

        /// <summary>
        /// The form name is passed so one helper serves all three turnover forms; the unique id is
        /// always T1.
        /// </summary>
        private static string Turnovers(string form, string account = "201", string from = "2025-01", string to = "2025-03") =>
            TestHost.TurnoverParameters(form, "T1", account, from, to, currency: "EUR");

        /// <summary>
        /// Turns a key such as "/AccountingRecordParameters/Account" into "Account". ToDictionary
        /// throws if two keys are equal after stripping.
        /// </summary>
        private static Dictionary<string, IList<string>> Errors(OperationResult result, string form) =>
            result.Errors.ToDictionary(e => e.Key.Replace("/" + form + "/", string.Empty), e => e.Value);

        [Fact]
        public void RecordsValidationNumbersTheMessagesAcrossFields()
        {
            // Three faults in three fields: an empty account, 2024-12-31 outside the year, and
            // amount 100 above 10. They are numbered 1, 2, 3 in field order Account, PeriodFrom,
            // AmountFrom.
            var errors = Errors(this.host.Execute("AccountingRecordParameters", "Validation", Records("", "2024-12-31", "2025-01-10", "100", "10")), "AccountingRecordParameters");

            Assert.Equal(new[] { "1. Pole 'Konto/maska' nie może być puste." }, errors["Account"]);
            Assert.Equal(new[] { "2. Data wskazana w polu 'Od' musi zawierać się w bieżącym roku obrachunkowym." }, errors["PeriodFrom"]);
            Assert.Equal(new[] { "3. Kwota wskazana w polu 'Od' nie może być większa od kwoty w polu 'Do'." }, errors["AmountFrom"]);

            // 999 is missing, 201-* matches and 5* matches nothing, so Account gets messages 1 and
            // 2. The reversed dates then take number 3 on PeriodFrom.
            errors = Errors(this.host.Execute("AccountingRecordParameters", "Validation", Records("999;201-*;5*", "2025-04-01", "2025-03-01")), "AccountingRecordParameters");
            Assert.Equal(new[] { "1. Podane konto: 999 nie istnieje.", "2. Brak kont dla podanego wzorca: 5*." }, errors["Account"]);
            Assert.Equal(new[] { "3. Data początkowa parametru 'Okres od do' nie może być późniejsza niż data końcowa." }, errors["PeriodFrom"]);

            // A run of six wildcards after a dash is accepted, like plain and sub-level accounts.
            Assert.Empty(this.host.Execute("AccountingRecordParameters", "Validation", Records("201;201-1;201-******")).Errors);
        }

        [Fact]
        public void RecordsValidationReportsDeepAccountsAndLongWildcardRuns()
        {
            // A run of seven wildcards fails to match and is joined with 999 in one plural
            // message, in input order.
            var errors = Errors(this.host.Execute("AccountingRecordParameters", "Validation", Records("201-*******;999")), "AccountingRecordParameters");
            Assert.Equal(new[] { "1. Podane konta: 201-*******, 999 nie istnieją." }, errors["Account"]);

            // An account deeper than six levels is reported alone.
            errors = Errors(this.host.Execute("AccountingRecordParameters", "Validation", Records("1-2-3-4-5-6-7;999")), "AccountingRecordParameters");
            Assert.Equal(new[] { "1. Podane konto: 1-2-3-4-5-6-7 nie istnieje." }, errors["Account"]);
        }

        [Fact]
        public void RecordsUpdateHandsTheParametersToTheFilterManagerAndPublishesTheFilter()
        {
            // Subscribes before Update runs; the returned list collects each event published
            // afterwards.
            var filters = this.host.Published<UniqueFilterAppliedEvent<AccountingRecordsCardIndexDTO>>();

            var result = this.host.Execute("AccountingRecordParameters", "Update", Records());

            Assert.True(result.CanExecute);
            Assert.False(result.BreakOperationsSequence);
            var manager = this.host.Resolve<IAccountingRecordsCardIndexFilterManager>();
            // Both sides are parsed and re-serialized, so only the content has to match, not the
            // formatting.
            Assert.Equal(XDocument.Parse(Records()).ToString(), XDocument.Parse(manager.GetParametersFor(new UniqueElement("W1"))).ToString());
            Assert.Equal("W1", filters.Single().UniqueId);
            // The filter begins with the current year's id 2. Because the buffer is off, it
            // carries the clause excluding source 'B'.
            Assert.StartsWith("YearId = 2 AND ", filters.Single().FilterString);
            Assert.Contains(" AND Source <> 'B'", filters.Single().FilterString);
            // The stored view settings mirror the submitted flags: buffer false and financial
            // result true.
            var settings = this.host.Resolve<IAccountingRecordsCardIndexSettingsRepository>().ReadAccountingRecordParametersViewSettings();
            Assert.False(settings.IncludeBufferRecords);
            Assert.True(settings.IncludeFinancialResult);
        }

        [Theory]
        [InlineData("AccountingRecordParameters")]
        [InlineData("AccountingTurnoverParameters")]
        [InlineData("AccountingTurnoversLastAnalyticalLevelParameters")]
        public void AfterLoadAnnouncesTheWindowOfTheInjectedParameters(string form)
        {
            var loaded = this.host.Published<UniqueWindowLoadedEvent>();

            // The per-month form is left out here; its operation list below has no AfterLoad.
            var result = this.host.Execute(form, "AfterLoad", form == "AccountingRecordParameters" ? Records() : Turnovers(form));

            // AfterLoad ends the operation sequence and announces the window under the form name
            // and the unique id from the injected XML.
            Assert.True(result.BreakOperationsSequence);
            Assert.Equal(form, loaded.Single().Name);
            Assert.Equal(form == "AccountingRecordParameters" ? "W1" : "T1", loaded.Single().UniqueId);
        }

        [Theory]
        [InlineData("AccountingRecordParameters", "AccountingRecordsFocusAccount")]
        [InlineData("AccountingTurnoverParameters", "AccountingTurnoversFocusAccount")]
        [InlineData("AccountingTurnoverPerMonthParameters", "AccountingTurnoversPerMonthFocusAccount")]
        [InlineData("AccountingTurnoversLastAnalyticalLevelParameters", "AccountingTurnoversLastAnalyticalLevelsFocusAccount")]
        public void LinkChartOfAccountsPutsTheChosenAccountsIntoTheForm(string form, string focusParameter)
        {
            ((ShellNavigator)this.host.Resolve<IShellNavigator>()).Selections["AccountsPlan"] = new List<object> { "201", "202" };
            OperationResult linked = null;
            Action<OperationResult> useLinkAction = r => linked = r;

            // The link action arrives as an operation parameter and receives the changes once the
            // accounts are chosen.
            var result = this.host.Execute(form, "LinkChartOfAccounts", Turnovers(form), new Dictionary<string, object> { { "UseLinkAction", useLinkAction } });

            // The result sets the form-specific focus flag for the account field.
            Assert.Equal(true, result[focusParameter]);
            // The picked accounts are joined with ';' into the form's Account path.
            Assert.Equal("201;202", linked.ChangedData["/" + form + "/Account"]);
        }

        [Theory]
        [InlineData("AccountingRecordParameters", "LinkChartOfAccounts,Validation,Update,CustomClose,AfterLoad")]
        [InlineData("AccountingTurnoverParameters", "LinkChartOfAccounts,Validation,Update,CustomClose,AfterLoad")]
        [InlineData("AccountingTurnoverPerMonthParameters", "LinkChartOfAccounts,Validation,Update,CustomClose")]
        [InlineData("AccountingTurnoversLastAnalyticalLevelParameters", "LinkChartOfAccounts,Validation,Update,CustomClose,AfterLoad")]
        [InlineData("AccountsMarkersParameters", "ChooseAccountsFromPlan,Validation,Update,CustomClose,AfterLoad,Close")]
        [InlineData("AccountsMarkersRPDParameters", "Update")]
        [InlineData("AccountNote", "Validation,Update,CustomClose")]
        public void EachListedOperationRunsAndOthersAreRefused(string form, string operations)
        {
            // Each form has its own operations service, resolved by the form's path.
            var service = this.host.Resolve<IDataOperationsService>("/" + form);
            var names = service.GetOperations("/" + form).Select(o => o.Name).ToList();

            // The names must match in exactly the listed order.
            Assert.Equal(operations.Split(','), names);
            Assert.All(names, name => Assert.True(service.CanExecuteOperation(new ExecuteOperationArgs { OperationName = name }).CanExecute));
            Assert.False(service.CanExecuteOperation(new ExecuteOperationArgs { OperationName = "Delete" }).CanExecute);
            // Any operation outside the list is refused with the not-implemented message, whatever
            // the data.
            var refused = this.host.Execute(form, "Delete", "<X />");
            Assert.Equal("Operacja 'Delete' nie jest zaimplementowana", refused.Message);
            // CustomClose ends the sequence even for unrelated XML.
            if (names.Contains("CustomClose"))
                Assert.True(this.host.Execute(form, "CustomClose", "<X />").BreakOperationsSequence);
        }

        [Fact]
        public void TurnoversValidationRejectsMalformedFiltersAndMonthsOutsideTheYear()
        {
            // "20 1" is malformed and 999 is missing, while 4?1-* draws no message. Months 2024-12
            // and 2026-01 fall outside 2025 and take numbers 3 and 4 on PeriodFrom and PeriodTo.
            var errors = Errors(this.host.Execute("AccountingTurnoverParameters", "Validation", Turnovers("AccountingTurnoverParameters", "20 1;999;4?1-*", "2024-12", "2026-01")), "AccountingTurnoverParameters");

            Assert.Equal(new[] { "1. Niepoprawne konto/maska: 20 1.", "2. Podane konto: 999 nie istnieje." }, errors["Account"]);
            Assert.Equal(new[] { "3. Miesiąc wskazany w polu 'Od' musi zawierać się w bieżącym roku obrachunkowym." }, errors["PeriodFrom"]);
            Assert.Equal(new[] { "4. Miesiąc wskazany w polu 'Do' musi zawierać się w bieżącym roku obrachunkowym." }, errors["PeriodTo"]);

            // Full dates in a month form still go through the order check: 06-30 after 06-01 is
            // reported as a reversed period.
            errors = Errors(this.host.Execute("AccountingTurnoverParameters", "Validation", Turnovers("AccountingTurnoverParameters", "", "2025-06-30", "2025-06-01")), "AccountingTurnoverParameters");
            Assert.Equal(new[] { "1. Pole 'Konto/maska' nie może być puste." }, errors["Account"]);
            Assert.Equal(new[] { "2. Początek okresu nie może być późniejszy niż koniec okresu." }, errors["PeriodFrom"]);
        }

        [Fact]
        public void TurnoversUpdatePublishesTheFilterAndStoresTheViewSettingsForNewWindows()
        {
            var filters = this.host.Published<UniqueFilterAppliedEvent<AccountingTurnoversTreeRow>>();

            // Unlike per-month Update, this Update does not end the sequence.
            var result = this.host.Execute("AccountingTurnoverParameters", "Update", Turnovers("AccountingTurnoverParameters"));

            Assert.False(result.BreakOperationsSequence);
            Assert.Equal("T1", filters.Single().UniqueId);
            var manager = this.host.Resolve<IAccountingTurnoversCardIndexFilterManager>();
            Assert.Equal("201", XDocument.Parse(manager.GetParametersFor(new UniqueElement("T1"))).Root.Element("Account").Value);
            // Parameters created for another window, T2, are seeded from the settings stored by
            // the Update above.
            manager.CreateParametersFor(new UniqueElement("T2"));
            var fresh = XDocument.Parse(manager.GetParametersFor(new UniqueElement("T2"))).Root;
            Assert.Equal("False", fresh.Element("Buffer").Value);
            Assert.Equal("True", fresh.Element("IncludeBO").Value);
            Assert.Equal("False", fresh.Element("YearEndTransfer").Value);
        }

        [Fact]
        public void PerMonthValidationAndUpdate()
        {
            var errors = Errors(this.host.Execute("AccountingTurnoverPerMonthParameters", "Validation", Turnovers("AccountingTurnoverPerMonthParameters", "", "2025-06", "2025-02")), "AccountingTurnoverPerMonthParameters");
            // This form names its field 'Konto' rather than 'Konto/maska'.
            Assert.Equal(new[] { "1. Pole 'Konto' nie może być puste." }, errors["Account"]);
            Assert.Equal(new[] { "2. Początek okresu nie może być późniejszy niż koniec okresu." }, errors["PeriodFrom"]);
            errors = Errors(this.host.Execute("AccountingTurnoverPerMonthParameters", "Validation", Turnovers("AccountingTurnoverPerMonthParameters", "201;999;998")), "AccountingTurnoverPerMonthParameters");
            // 201 exists, so only 999 and 998 are listed, joined by ", " in input order.
            Assert.Equal(new[] { "1. Podane konta: 999, 998 nie istnieją." }, errors["Account"]);

            var filters = this.host.Published<UniqueFilterAppliedEvent<AccountingTurnoversPerMonthCardIndexDTO>>();
            var result = this.host.Execute("AccountingTurnoverPerMonthParameters", "Update", Turnovers("AccountingTurnoverPerMonthParameters"));

            // Per-month Update ends the operation sequence, unlike the turnovers and last-level
            // forms.
            Assert.True(result.BreakOperationsSequence);
            Assert.Equal("T1", filters.Single().UniqueId);
            var settings = this.host.Resolve<IAccountingTurnoversPerMonthCardIndexSettingsRepository>().ReadAccountingTurnoverPerMonthParametersViewSettings();
            Assert.False(settings.IncludeBufferRecords);
            Assert.True(settings.IncludeBOInTurnovers);
        }

        [Fact]
        public void LastAnalyticalLevelValidationAndUpdate()
        {
            var errors = Errors(this.host.Execute("AccountingTurnoversLastAnalyticalLevelParameters", "Validation", Turnovers("AccountingTurnoversLastAnalyticalLevelParameters", "7*", "2025-02", "2025-01")), "AccountingTurnoversLastAnalyticalLevelParameters");
            // 7* matches no account, and February after January is reported as a reversed period.
            Assert.Equal(new[] { "1. Brak kont dla podanego wzorca: 7*." }, errors["Account"]);
            Assert.Equal(new[] { "2. Początek okresu nie może być późniejszy niż koniec okresu." }, errors["PeriodFrom"]);

            var filters = this.host.Published<UniqueFilterAppliedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>>();
            var result = this.host.Execute("AccountingTurnoversLastAnalyticalLevelParameters", "Update", Turnovers("AccountingTurnoversLastAnalyticalLevelParameters"));

            Assert.False(result.BreakOperationsSequence);
            Assert.Equal("T1", filters.Single().UniqueId);
            // Update stores parameters for T1 in the last-level filter manager.
            Assert.True(this.host.Resolve<IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager>().ContainsParametersFor(new UniqueElement("T1")));
            Assert.True(this.host.Resolve<IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository>().ReadAccountingTurnoversLastAnalyticalLevelParametersViewSettings().IncludeBOInTurnovers);
        }
    }
}
