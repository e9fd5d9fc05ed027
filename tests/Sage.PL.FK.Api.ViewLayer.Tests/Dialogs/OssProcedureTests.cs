/*
 * Checks the OSS procedure dialog and the detailed data it calculates for the sheet. The
 * constructor builds seven register rows and one ECB rate, starts the host and registers
 * SheetWindow as IOssProcedureUIService. Opening the sheet therefore only records its arguments in
 * this.sheet. One test drives Apply through the message answers and checks the saved settings and
 * the sheet handed over. The other sets the context directly and reads the section, tier and total
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Dialogs
{
    /// <summary>
    /// The OSS procedure dialog and the detailed data of its sheet.
    /// </summary>
    public class OssProcedureTests
    {
        private readonly IContainerProvider host;

        /// <summary>
        /// The data sheet window: under Mono only what it was handed is kept.
        /// </summary>
        private readonly SheetWindow sheet = new SheetWindow();

        public OssProcedureTests()
        {
            var data = TestHost.Data();
            // Rows differ by delivery and dispatch country, supply kind, currency, month, buffer
            // and correction; the AT rows are one buffered and one without a dispatch country, and
            // the USD row is in month 5.
            data.OssRecords = new List<OSSDetailedDataDTO>
            {
                Row("DE", "PL", "Towary", 19, "EUR", 1000m, 190m, 1),
                Row("DE", "PL", "Usługi", 19, "PLN", 4300m, 817m, 2),
                Row("FR", "CZ", "Towary", 20, "EUR", 500m, 100m, 3),
                Row("AT", "PL", "Towary", 20, "EUR", 200m, 40m, 3, buffer: true),
                Row("AT", string.Empty, "Towary", 20, "EUR", 300m, 60m, 3),
                Row("DE", "PL", "Usługi", 19, "EUR", -100m, -19m, 2, correction: true),
                Row("DE", "PL", "Towary", 19, "USD", 110m, 20.9m, 5)
            };
            // Only PLN has an ECB rate for the first quarter of the year.
            data.ECBCurrencyRates.Add(new ECBCurrencyRate { Year = 2025, Quarter = 1, Currency = "PLN", Rate = 4.3 });
            // The sheet window is registered after the host starts, so the dialog hands its data
            // to this.sheet.
            this.host = TestHost.Start(data);
            ((IContainerRegistry)this.host).RegisterInstance<IOssProcedureUIService>(this.sheet);
        }

        /// <summary>
        /// A buffered row gets zrodlo 1 and others 0; a correction row gets korektaRok 2024 and
        /// korektaKwartal 4, others nulls; every row has the Podstawowa rate kind.
        /// </summary>
        private static OSSDetailedDataDTO Row(string to, string from, string kind, decimal rate, string currency, decimal net, decimal vat, int month, bool buffer = false, bool correction = false)
        {
            return new OSSDetailedDataDTO
            {
                krajDostawy = to, krajWysylki = from, rodzajDostawy = kind, rodzajStawki = "Podstawowa", stawka = rate, waluta = currency, nettoWAL = net, vatWAL = vat,
                okresRejestru = new DateTime(2025, month, 1), zrodlo = (byte)(buffer ? 1 : 0), korektaRok = correction ? (short?)2024 : null, korektaKwartal = correction ? (byte?)4 : null
            };
        }

        [Fact]
        public void ApplySavesTheRatesAndBufferAsksAboutIncompleteDataAndOpensTheSheetOfTheEditedRates()
        {
            var messages = (ShowMessage)this.host.Resolve<IShowMessage>();
            var dialog = this.host.Resolve<OssProcedureViewModel>();
            bool closed = false;
            dialog.CloseDialogAction = () => closed = true;
            Assert.Equal(new[] { 2024, 2025 }, dialog.Years);
            Assert.Equal(2025, dialog.SelectedYear);
            // Years 2024 and 2025 are offered, 2025 selected, and Apply starts disabled.
            Assert.False(dialog.CanApply);

            // A currency without an ECB rate blocks Apply until one is typed.
            dialog.SelectedQuarter = 1;
            // In quarter 1 USD is listed with rate 0, and that keeps Apply disabled.
            Assert.Equal(0d, dialog.Currencies["USD"]);
            Assert.False(dialog.CanApply);

            dialog.SelectedQuarter = 0;
            Assert.Equal(new Dictionary<string, double> { { "PLN", 4.3 } }, dialog.Currencies);
            // The typed 4.0 replaces the ECB rate 4.3 for the calculation and is saved even when
            // the user declines to go on.
            dialog.CurrencyElementChange("PLN", 4.0);
            dialog.IsIncludeDataInBuffer = false;
            // Declines the question about incomplete data.
            messages.Answer = MessageResult.No;
            dialog.ApplyCommand.Execute(null);

            // Declined: nothing calculated, the dialog stays open, the rate and the buffer setting are saved.
            Assert.Contains("niekompletne dane", messages.Messages.Single());
            Assert.False(closed);
            Assert.Null(this.sheet.Data);
            Assert.Equal(4.0, this.host.Resolve<IECBCurrencyRatesRepository>().ReadExchangeRates(1, 2025, new[] { "PLN" }).Single().Rate);
            Assert.False(this.host.Resolve<IOSSProcedureDataService>().GetProcedureOSSIncludeDataFromBuffer());

            messages.Answer = MessageResult.Yes;
            dialog.ApplyCommand.Execute(null);
            Assert.True(closed);
            // The sheet gets the very collection the dialog holds, with period 0 and the selected
            // year.
            Assert.Same(dialog.OSSDetailedData, this.sheet.Data);
            Assert.Equal((0, 2025), (this.sheet.Period, this.sheet.Year));
            // The AT row without a dispatch country never appears in these results, and the
            // buffered AT row drops out with the buffer off.
            Assert.DoesNotContain(this.sheet.Data, r => r.krajDostawy == "AT");
            // 204.25 = 817 PLN / 4.0, the typed rate, for the Usługi row at tier 0 of section 20.
            Assert.Equal(204.25m, this.sheet.Data.Single(r => r.section == 20 && r.tier == 0 && r.rodzajDostawy == "Usługi").vatEUR);
        }

        [Fact]
        public void TheContextCalculatesSectionsTiersAndTotalsWithoutOpeningTheSheet()
        {
            var dialog = this.host.Resolve<OssProcedureViewModel>();
            dialog.CloseDialogAction = () => { };
            // Sets year, quarter, buffer on, an id and the rates directly; Apply then calculates
            // but does not open the sheet.
            dialog.SetOssProcedureContext(2025, 1, true, Guid.NewGuid(), new Dictionary<string, double> { { "PLN", 4.3 } });
            dialog.ApplyCommand.Execute(null);
            Assert.Null(this.sheet.Data);

            var rows = dialog.OSSDetailedData.ToList();
            // Formats each row of a section as tier, country, currency and VAT in EUR, invariantly
            // so the decimal point does not depend on the culture.
            Func<int, string> section = s => string.Join(" ", rows.Where(r => r.section == s).Select(r => FormattableString.Invariant($"{r.tier}{r.krajDostawy}{r.waluta}:{r.vatEUR:0.##}")));
            // Each country and currency appears at tiers 0 to 2, the tier 0 row without a
            // currency; the DE PLN VAT is 817 / 4.3 = 190, AT 40 is the buffered row, and the USD
            // row of month 5 lies outside quarter 1.
            Assert.Equal("0AT:40 1ATEUR:40 2ATEUR:40 0DE:190 1DEEUR:190 2DEEUR:190 0DE:190 1DEPLN:190 2DEPLN:190", section(20));
            // The FR row is dispatched from CZ, not PL, and goes to section 30.
            Assert.Equal("0FR:100 1FREUR:100 2FREUR:100", section(30));
            // The correction goes to section 50 with its negative VAT.
            Assert.Equal("0DE:-19 1DEEUR:-19 2DEEUR:-19", section(50));
            // One total row each: 190 and 230 split section 20's 420 by supply kind, the Usługi
            // row alone against the Towary rows 190 + 40; 31 is 0, 32 is section 30's 100, and 40
            // is 420 + 100 = 520.
            Assert.Equal(":190 :230 :0 :100 :520", string.Join(" ", new[] { 21, 22, 31, 32, 40 }.Select(section)));
            // Per country: DE 361 = 190 + 190 - 19, the correction included.
            Assert.Equal("AT:40 DE:361 FR:100", string.Join(" ", rows.Where(r => r.section == 60).Select(r => FormattableString.Invariant($"{r.krajDostawy}:{r.vatEUR:0.##}"))));
            // The grand total is 40 + 361 + 100 = 501.
            Assert.Equal(501.00m, rows.Single(r => r.section == 70).vatEUR);
        }

        /// <summary>
        /// Keeps the arguments of the last sheet opening for the asserts; Data stays null until the
        /// dialog opens the sheet.
        /// </summary>
        private class SheetWindow : IOssProcedureUIService
        {
            public IEnumerable<OSSDetailedDataDTO> Data { get; private set; }

            public short Period { get; private set; }

            public short Year { get; private set; }

            public void ShowOSSDataProcedureViewer(IEnumerable<OSSDetailedDataDTO> data, short period, short year) => (this.Data, this.Period, this.Year) = (data, period, year);
        }
    }
}
