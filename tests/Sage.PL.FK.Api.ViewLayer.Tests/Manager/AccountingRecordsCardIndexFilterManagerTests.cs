/*
 * Tests the accounting-records card-index filter manager, which keeps one XML parameter document
 * per unique id and builds filter strings, query parameters and derived documents from it. Every
 * test starts from a fresh host. The assertions show that this host has year id 2 covering 2025
 * with posting date 2025-05-20. A test first calls CreateParametersFor or Inject to store a
 * document. It then reads or edits that document as text through GetParametersFor and
 * SetParametersFor, and checks what the manager produces from the stored state.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Lorvomex.Common.Defs;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Manager
{
    public class AccountingRecordsCardIndexFilterManagerTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own host and no
        /// stored parameters or view settings carry over between tests.
        /// </summary>
        private readonly IContainerProvider host = TestHost.Start();
        private readonly IAccountingRecordsCardIndexFilterManager manager;
        private readonly IUniqueElement uid = new UniqueElement("W1");

        public AccountingRecordsCardIndexFilterManagerTests()
        {
            this.manager = this.host.Resolve<IAccountingRecordsCardIndexFilterManager>();
        }

        /// <summary>
        /// The stored text is parsed again on every call, so each read sees the latest state after
        /// Set, AddExternalParameterTo or a second create.
        /// </summary>
        private XElement Parameters() => XDocument.Parse(this.manager.GetParametersFor(this.uid)).Root;

        /// <summary>
        /// Changes one element by a read-modify-write round trip. It needs parameters to exist for
        /// the uid: without them GetParametersFor returns an empty string and XDocument.Parse
        /// throws.
        /// </summary>
        private void Set(string element, string value)
        {
            var doc = XDocument.Parse(this.manager.GetParametersFor(this.uid));
            doc.Root.Element(element).Value = value;
            this.manager.SetParametersFor(this.uid, doc.ToString());
        }

        [Fact]
        public void CreatesParametersFromYearAndPostingDateAndFiltersByThem()
        {
            this.manager.CreateParametersFor(this.uid);

            var p = this.Parameters();
            Assert.Equal("W1", p.Element("Uid").Value);
            Assert.Equal("2025-01-01", p.Element("PeriodFrom").Value);
            Assert.Equal("2025-05-20", p.Element("PeriodTo").Value);
            // The five flags are compared in the listed order. Only Buffer and
            // AddAmountsAccountedForFinancialResultAccount default to true.
            Assert.Equal(new[] { "true", "true", "false", "false", "false" },
                new[] { "Buffer", "AddAmountsAccountedForFinancialResultAccount", "ShowComponentsBO", "ShowOffsetAccounts", "ShowRecordFeatures" }.Select(n => p.Element(n).Value));

            string filter = this.manager.CreateFilterStringFor(this.uid);
            // Only the year prefix and the period suffix are pinned. Conditions between them may
            // change without breaking this test.
            Assert.StartsWith("YearId = 2 AND ", filter);
            Assert.EndsWith(" AND PeriodDate >= #2025-01-01# AND PeriodDate <= #2025-05-20#", filter);
        }

        [Fact]
        public void SecondCreateClampsThePeriodToTheYear()
        {
            this.manager.CreateParametersFor(this.uid);
            // The period is pushed outside 2025 at both ends. This shows that a later create keeps
            // the stored document but brings PeriodFrom up to the year start and PeriodTo down to
            // the year end.
            this.Set("PeriodFrom", "2024-06-01");
            this.Set("PeriodTo", "2026-02-01");

            this.manager.CreateParametersFor(this.uid);

            Assert.Equal("2025-01-01", this.Parameters().Element("PeriodFrom").Value);
            Assert.Equal("2025-12-31", this.Parameters().Element("PeriodTo").Value);
        }

        [Fact]
        public void StoredViewSettingsReplaceTheDefaults()
        {
            // Stored view settings are read when parameters are created.
            // AddAmountsAccountedForFinancialResultAccount comes out false because this settings
            // object never sets it to true, even though the plain default is true.
            this.host.Resolve<Sage.PL.FK.Api.Interfaces.Repositories.IAccountingRecordsCardIndexSettingsRepository>()
                .UpdateAccountingRecordParametersViewSettings(new AccountingRecordParametersViewSettings { IncludeBufferRecords = false, ShowOffsetAccounts = true });

            this.manager.CreateParametersFor(this.uid);

            var p = this.Parameters();
            Assert.Equal("false", p.Element("Buffer").Value);
            Assert.Equal("false", p.Element("AddAmountsAccountedForFinancialResultAccount").Value);
            Assert.Equal("true", p.Element("ShowOffsetAccounts").Value);
            // Query parameters carry flags as integers, so a true ShowOffsetAccounts becomes 1,
            // not "true".
            Assert.Equal(1, this.manager.GetQueryParametersFor(this.uid).First(t => t.Item1 == "showOffsetAccounts").Item2);
        }

        [Fact]
        public void FilterCarriesBufferAmountsAndCurrency()
        {
            this.manager.CreateParametersFor(this.uid);
            this.Set("Buffer", "false");
            this.Set("AddAmountsAccountedForFinancialResultAccount", "false");
            // Setting Date to "Datą dokumentu" moves the period condition from PeriodDate to
            // DocumentDate, as the assertion below shows.
            this.Set("Date", "Datą dokumentu");
            // The comma decimal "10,5" comes out as 10.5 in the filter. The amount range is
            // applied to both DebitAmount and CreditAmount.
            this.Set("AmountFrom", "10,5");
            this.Set("AmountTo", "100");
            // The quoted value "obce" expands to the EUR and USD list. An unquoted value is used
            // literally.
            this.manager.AddExternalParameterTo(this.uid, "Currency", "\"obce\"");

            string filter = this.manager.CreateFilterStringFor(this.uid);

            Assert.Contains(" AND Source <> 'B' AND IncludeFinancialResult <= 0 AND DocumentDate >= #2025-01-01# AND DocumentDate <= #2025-05-20#", filter);
            Assert.Contains("[DebitAmount] >= 10.5) AND (DebitAmount <= 100)", filter);
            Assert.Contains("[CreditAmount] >= 10.5) AND (CreditAmount <= 100)", filter);
            Assert.EndsWith(" AND [Currency] IN('EUR', 'USD')", filter);

            this.manager.AddExternalParameterTo(this.uid, "Currency", "O'K");
            Assert.Equal("O'K", this.Parameters().Element("EXTCurrency").Value);
            // The raw value is stored unchanged in EXTCurrency, and only the filter doubles the
            // single quote.
            Assert.EndsWith(" AND [Currency] ='O''K'", this.manager.CreateFilterStringFor(this.uid));
        }

        [Fact]
        public void InjectGetRemoveAndQueryParameters()
        {
            this.manager.CreateParametersFor(this.uid);
            var doc = XDocument.Parse(this.manager.GetParametersFor(this.uid));
            doc.Root.Element("Uid").Value = "W9";
            doc.Root.Element("ShowRecordFeatures").Value = "true";

            // Inject registers the document under the Uid inside the XML, not under an existing
            // id, so the edited W9 becomes a new entry.
            IUniqueElement injected = this.manager.Inject(doc.ToString());

            Assert.Equal("W9", injected.UniqueId);
            Assert.True(this.manager.ContainsParametersFor(injected));
            var query = this.manager.GetQueryParametersFor(injected).ToDictionary(t => t.Item1, t => t.Item2);
            Assert.Equal(0, query["showOffsetAccounts"]);
            Assert.Equal(1, query["showRecordFeatures"]);
            Assert.Equal("W9", query["uniqueId"]);
            // Besides the flags, the query parameters carry the entry's own id and the current
            // server session id.
            Assert.Equal(FCommonServer.CurrentSession.SessionId, query["sessionId"]);

            this.manager.RemoveParametersFor(injected);
            Assert.False(this.manager.ContainsParametersFor(injected));
            // After removal, an unknown id gives an empty string for both parameters and filter. A
            // null id gives null instead, so callers must handle both.
            Assert.Equal(string.Empty, this.manager.GetParametersFor(injected));
            Assert.Equal(string.Empty, this.manager.CreateFilterStringFor(injected));
            Assert.Null(this.manager.GetParametersFor(null));
        }

        [Fact]
        public void MalformedInputsAreRefusedOrIgnored()
        {
            // A document whose Uid is empty cannot be registered and is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => this.manager.Inject("<AccountingRecordParameters><Uid /></AccountingRecordParameters>"));

            this.manager.AddExternalParameterTo(this.uid, "Currency", "EUR");
            // Adding an external parameter to an id without parameters does nothing; it does not
            // create parameters.
            Assert.False(this.manager.ContainsParametersFor(this.uid));

            this.manager.CreateParametersFor(this.uid);
            string before = this.manager.GetParametersFor(this.uid);
            // An empty parameter name leaves the stored text unchanged.
            this.manager.AddExternalParameterTo(this.uid, "", "EUR");
            Assert.Equal(before, this.manager.GetParametersFor(this.uid));
        }

        [Fact]
        public void DerivesRecordParametersFromTurnovers()
        {
            var turnovers = XDocument.Parse(
                "<AccountingTurnoverParameters><Account>201</Account><PeriodFrom>BO</PeriodFrom><PeriodTo>2025-03</PeriodTo>" +
                "<Buffer>false</Buffer><YearEndTransfer>True</YearEndTransfer><EXTCurrency>EUR</EXTCurrency></AccountingTurnoverParameters>");

            // From turnover parameters, a BO start becomes 2025-01-01 and month 2025-03 becomes
            // its last day, 2025-03-31. YearEndTransfer "True" lands as lowercase "true". The
            // returned document is also stored under the uid, as checked below.
            var p = this.manager.CreateParametersFromTurnoversFor(this.uid, turnovers).Root;

            Assert.Equal("201", p.Element("Account").Value);
            Assert.Equal("2025-01-01", p.Element("PeriodFrom").Value);
            Assert.Equal("2025-03-31", p.Element("PeriodTo").Value);
            Assert.Equal("false", p.Element("Buffer").Value);
            Assert.Equal("true", p.Element("AddAmountsAccountedForFinancialResultAccount").Value);
            Assert.Equal("true", p.Element("ShowComponentsBO").Value);
            Assert.Equal("true", p.Element("OpenFromTurnovers").Value);
            Assert.Equal(p.ToString(), XDocument.Parse(this.manager.GetParametersFor(this.uid)).Root.ToString());

            turnovers.Root.Element("PeriodTo").Value = "BO";
            turnovers.Root.Element("EXTCurrency").Value = "Wszystkie";
            // With both ends at BO and the currency at "Wszystkie", PeriodTo becomes the year
            // start and ShowComponentsBO comes out false.
            p = this.manager.CreateParametersFromTurnoversFor(this.uid, turnovers).Root;
            Assert.Equal("2025-01-01", p.Element("PeriodTo").Value);
            Assert.Equal("false", p.Element("ShowComponentsBO").Value);

            // Accounts taken from the given DTO items are appended as an IN list. Each single
            // quote is doubled, so 20'2 becomes '20''2'.
            string filter = this.manager.CreateFilterParamsFromTurnoversAndDTOItems(this.uid,
                new[] { new AccountingTurnoversCardIndexDTO { Account = "201" }, new AccountingTurnoversCardIndexDTO { Account = "20'2" } });
            Assert.EndsWith(" AND Account IN ('201', '20''2')", filter);
        }
    }
}
