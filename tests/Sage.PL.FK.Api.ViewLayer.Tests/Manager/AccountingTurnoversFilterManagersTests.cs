/*
 * Tests the turnovers, last-analytical-level and per-month filter managers. Each test starts its
 * own host or builds one from a posting date and current year id. The assertions show that year id
 * 2 is 2025 and 1 is 2024, and that the default posting date lies in May 2025. Parameters hold
 * periods as months ("yyyy-MM"). The tests check how those months become first-day and last-day
 * dates in SQL function and query parameters. They also check derivation from record parameters
 * and turnover parameters, and the defaults returned for ids that have no stored parameters.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Manager
{
    /// <summary>
    /// The turnovers, last analytical level and per-month managers.
    /// </summary>
    public class AccountingTurnoversFilterManagersTests
    {
        private readonly IUniqueElement uid = new UniqueElement("T1");

        /// <summary>
        /// Parses XML text into its root element for element-by-element comparison.
        /// </summary>
        private static XElement Root(string xml) => XDocument.Parse(xml).Root;

        [Fact]
        public void TurnoversCreateParametersForThePostingMonthAndGiveFunctionParameters()
        {
            var manager = TestHost.Start().Resolve<IAccountingTurnoversCardIndexFilterManager>();

            manager.CreateParametersFor(this.uid);

            var p = Root(manager.GetParametersFor(this.uid));
            // Values that look like booleans are lowercased before the comparison, so the test
            // does not depend on how "True" or "true" is cased. All other values must match
            // exactly and in element order.
            Assert.Equal(new[] { "T1", "", "Aktywne", "2025-05", "2025-05", "true", "false", "false", "true" }, p.Elements().Select(e => e.Value.ToLowerInvariant() == "true" || e.Value.ToLowerInvariant() == "false" ? e.Value.ToLowerInvariant() : e.Value));
            Assert.StartsWith("YearId = 2 AND ", manager.CreateFilterStringFor(this.uid));
            // The function parameters turn the months into dates: 2025-05 becomes May 1 and May
            // 31. The three flags come out as int and the fourth as short. A trailing currency
            // "Wszystkie" is added even though the parameters hold no currency element.
            Assert.Equal(new object[] { 2, "", "Aktywne", new DateTime(2025, 5, 1), new DateTime(2025, 5, 31), 1, 0, 0, (short)1, "Wszystkie" },
                manager.GetSqlFunctionParameters(this.uid));
        }

        [Theory]
        [InlineData(2025, 5, 20, 2, "2025-05", "2025-05")] // the posting date lies in the current year: its month
        [InlineData(2026, 1, 10, 2, "2025-01", "2025-12")] // no year holds the posting date: the whole year
        [InlineData(2025, 5, 20, 1, "2024-01", "2024-12")] // the current year is earlier: the whole year
        [InlineData(2024, 7, 1, 2, "2025-01", "2025-01")]  // the current year is later: its first month
        public void NewParametersTakeThePeriodFromYearAndPostingDate(int year, int month, int day, short currentYear, string from, string to)
        {
            // Each case gets its own host with the given posting date and current year id. The
            // three managers must agree on the period rule. The four cases give these results: the
            // posting month when the posting date falls in the current year; the whole year when
            // no year holds the posting date or the current year is earlier; January when the
            // current year is later.
            var container = TestHost.Start(TestHost.Data(new DateTime(year, month, day), currentYear));
            var turnovers = container.Resolve<IAccountingTurnoversCardIndexFilterManager>();
            var lastLevel = container.Resolve<IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager>();
            var perMonth = container.Resolve<IAccountingTurnoversPerMonthCardIndexFilterManager>();

            turnovers.CreateParametersFor(this.uid);
            lastLevel.CreateParametersFor(this.uid);
            perMonth.CreateParametersFor(this.uid);

            foreach (var p in new[] { turnovers.GetParametersFor(this.uid), lastLevel.GetParametersFor(this.uid), perMonth.GetParametersFor(this.uid) }.Select(Root))
            {
                Assert.Equal(from, p.Element("PeriodFrom").Value);
                Assert.Equal(to, p.Element("PeriodTo").Value);
            }
        }

        [Fact]
        public void SecondCreateCutsDatesToMonthsAndReplacesUnreadableOnes()
        {
            var manager = TestHost.Start().Resolve<IAccountingTurnoversCardIndexFilterManager>();
            manager.CreateParametersFor(this.uid);
            var doc = XDocument.Parse(manager.GetParametersFor(this.uid));
            doc.Root.Element("PeriodFrom").Value = "2025-03-17";
            doc.Root.Element("PeriodTo").Value = "abc";
            doc.Root.Element("Account").Value = "201";
            manager.SetParametersFor(this.uid, doc.ToString());

            // The second create keeps the stored document but repairs it. A full date "2025-03-17"
            // is cut to "2025-03", the unreadable "abc" is replaced with the posting month
            // "2025-05", and Account is left untouched.
            manager.CreateParametersFor(this.uid);

            var p = Root(manager.GetParametersFor(this.uid));
            Assert.Equal("2025-03", p.Element("PeriodFrom").Value);
            Assert.Equal("2025-05", p.Element("PeriodTo").Value);
            Assert.Equal("201", p.Element("Account").Value);
        }

        [Fact]
        public void TurnoversDeriveFromRecordParametersAndInjectAddExternalRemove()
        {
            var manager = TestHost.Start().Resolve<IAccountingTurnoversCardIndexFilterManager>();
            var records = XDocument.Parse("<AccountingRecordParameters><Account>201-1</Account><PeriodFrom>2025-02-03</PeriodFrom><PeriodTo>2025-04-30</PeriodTo>" +
                "<Buffer>false</Buffer><AddAmountsAccountedForFinancialResultAccount>True</AddAmountsAccountedForFinancialResultAccount><ShowComponentsBO>true</ShowComponentsBO></AccountingRecordParameters>");

            // From record parameters, the day-based dates are cut to months: 2025-02-03 becomes
            // 2025-02 and 2025-04-30 becomes 2025-04. The element names and their order are fixed,
            // as the next assertion checks.
            var p = manager.CreateParametersFromRecordsFor(this.uid, records).Root;

            Assert.Equal(new[] { "T1", "201-1", "Aktywne", "2025-02", "2025-04", "false", "true", "false", "true", "", "true" }, p.Elements().Select(e => e.Value));
            Assert.Equal(new[] { "Uid", "Account", "Kind", "PeriodFrom", "PeriodTo", "Buffer", "IncludeBO", "OffBalanceAccounts", "YearEndTransfer", "EXTCurrency", "OpenFromRecords" }, p.Elements().Select(e => e.Name.LocalName));

            manager.AddExternalParameterTo(this.uid, "Currency", "EUR");
            Assert.Equal("EUR", Root(manager.GetParametersFor(this.uid)).Element("EXTCurrency").Value);
            // The external currency becomes the last SQL function parameter, taking the place of
            // the default "Wszystkie".
            Assert.Equal("EUR", manager.GetSqlFunctionParameters(this.uid).Last());

            // Replacing the Uid in the text makes Inject register a second entry, T2, beside T1.
            var injected = manager.Inject(manager.GetParametersFor(this.uid).Replace("<Uid>T1</Uid>", "<Uid>T2</Uid>"));
            Assert.Equal("T2", injected.UniqueId);
            Assert.Throws<ArgumentException>(() => manager.Inject("<AccountingTurnoverParameters><Uid></Uid></AccountingTurnoverParameters>"));
            manager.RemoveParametersFor(injected);
            Assert.False(manager.ContainsParametersFor(injected));
            Assert.Equal(string.Empty, manager.CreateFilterStringFor(injected));
        }

        [Fact]
        public void LastAnalyticalLevelQueryParameters()
        {
            var manager = TestHost.Start().Resolve<IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager>();

            // When no parameters exist, query parameters fall back to year 2 and the whole of 2025
            // with zero flags. The SQL function parameters are null instead.
            var defaults = manager.GetQueryParametersFor(this.uid).ToList();
            Assert.Equal(new[] { "yearId", "periodFrom", "periodTo", "buffer", "includeBO", "yearEndTransfer" }, defaults.Select(t => t.Item1));
            Assert.Equal(new object[] { 2, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), 0, 0, 0 }, defaults.Select(t => t.Item2));
            Assert.Null(manager.GetSqlFunctionParameters(this.uid));
            Assert.Equal(string.Empty, manager.GetParametersFor(new UniqueElement(null)));

            manager.CreateParametersFor(this.uid);
            // The Replace calls depend on the stored text containing "<Account></Account>" and
            // "2025-05</PeriodTo>" literally. If either is missing, the text is stored unchanged
            // and the later assertions fail.
            manager.SetParametersFor(this.uid, manager.GetParametersFor(this.uid).Replace("<Account></Account>", "<Account>201-x-15</Account>").Replace("2025-05</PeriodTo>", "2024-02</PeriodTo>"));
            var query = manager.GetQueryParametersFor(this.uid).ToDictionary(t => t.Item1, t => t.Item2);

            Assert.Equal("Aktywne", query["kind"]);
            Assert.Equal(new DateTime(2025, 5, 1), query["periodFrom"]);
            // Month 2024-02 resolves to its last day, which is 29 in the leap year 2024. It is
            // passed on even though it falls before periodFrom.
            Assert.Equal(new DateTime(2024, 2, 29), query["periodTo"]);
            Assert.Equal((short)1, query["yearEndTransfer"]);
            Assert.Equal("Wszystkie", query["currency"]);
            Assert.Equal("T1", query["uniqueId"]);
            // For this manager, the SQL function parameters end with the unique id and hold the
            // account at index 1.
            Assert.Equal("T1", manager.GetSqlFunctionParameters(this.uid).Last());
            Assert.Equal("201-x-15", manager.GetSqlFunctionParameters(this.uid)[1]);
        }

        [Fact]
        public void PerMonthDerivesFromTurnoversForOneAccountAndSplitsItIntoPositions()
        {
            var container = TestHost.Start();
            var turnovers = container.Resolve<IAccountingTurnoversCardIndexFilterManager>();
            var perMonth = container.Resolve<IAccountingTurnoversPerMonthCardIndexFilterManager>();
            turnovers.CreateParametersFor(this.uid);
            turnovers.AddExternalParameterTo(this.uid, "Currency", "USD");

            // The account argument overrides the empty Account in the turnover parameters. The
            // currency USD set on the turnovers is carried into the per-month document.
            var p = perMonth.CreateParametersFromTurnoversFor(this.uid, XDocument.Parse(turnovers.GetParametersFor(this.uid)), "201-x-15-3-4-5-6-7").Root;

            // No turnover view settings are stored, so the parameters go under a new id.
            IUniqueElement id = new UniqueElement(p.Element("Uid").Value);
            Assert.NotEqual("T1", id.UniqueId);
            Assert.Equal(new[] { "201-x-15-3-4-5-6-7", "2025-05", "2025-05", "true", "false", "false", "true", "USD", "true" }, p.Elements().Skip(1).Select(e => e.Value.ToLowerInvariant() == "true" || e.Value.ToLowerInvariant() == "false" ? e.Value.ToLowerInvariant() : e.Value));
            Assert.True(perMonth.ContainsParametersFor(id));

            var query = perMonth.GetQueryParametersFor(id).ToDictionary(t => t.Item1, t => t.Item2);
            // The segments 201, x, 15, 3, 4, 5, 6, 7 give positions 201, 15, 3, 4, 5, 0. The x is
            // not a position, and neither 6 nor 7 appears among the six positions.
            Assert.Equal(new object[] { 201, 15, 3, 4, 5, 0 }, Enumerable.Range(0, 6).Select(i => query["position" + i]));
            Assert.Equal("USD", query["currency"]);
            // For the per-month manager, periodTo is the first day of the month: 2025-05 gives May
            // 1, not May 31.
            Assert.Equal(new DateTime(2025, 5, 1), query["periodTo"]);
            Assert.Equal("USD", perMonth.GetSqlFunctionParameters(id).Last());

            // An id without per-month parameters gets the whole-year end date, the "Wszystkie"
            // currency and zero positions, and no SQL function parameters.
            var defaults = perMonth.GetQueryParametersFor(this.uid).ToDictionary(t => t.Item1, t => t.Item2);
            Assert.Equal(new DateTime(2025, 12, 31), defaults["periodTo"]);
            Assert.Equal("Wszystkie", defaults["currency"]);
            Assert.Equal(0, defaults["position0"]);
            Assert.Null(perMonth.GetSqlFunctionParameters(this.uid));
        }
    }
}
