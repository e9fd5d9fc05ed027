/*
 * Drives the export period dialog through the test popup. The popup's scripted answer and its
 * record of the last shown arguments let the tests check both what the dialog returns and what it
 * sends. The validation test takes the data operations service the dialog handed to the popup and
 * calls it directly.
 */
using System.Linq;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Services
{
    public class ExportParamsDialogsUIServiceTests
    {
        private readonly IContainerProvider host = TestHost.Start();

        private PopupUIService Popup => (PopupUIService)this.host.Resolve<IPopupUIService>();

        /// <summary>
        /// Builds the dialog's XML; buffer is passed as text and defaults to "false".
        /// </summary>
        private static string Data(string from, string to, string buffer = "false") =>
            $"<ExportFinancialPeriodParams><PeriodFrom>{from}</PeriodFrom><PeriodTo>{to}</PeriodTo><IncludeBuffer>{buffer}</IncludeBuffer></ExportFinancialPeriodParams>";

        [Fact]
        public void ReturnsWhatTheUserConfirmedOrTheDefaults()
        {
            var dialog = this.host.Resolve<IExportParamsDialogUIService>();
            this.Popup.Answer = MessageResult.OK;
            this.Popup.AnswerData = Data("2025-01-01", "2025-03-31");

            var confirmed = dialog.ShowExportFinancialPeriodParamsDialog();

            // On OK the result carries the answer's values, including IncludeBuffer false from the
            // XML, and the popup offers OK and Cancel.
            Assert.Equal((true, "2025-01-01", "2025-03-31", false), (confirmed.Approved, confirmed.PeriodFrom, confirmed.PeriodTo, confirmed.IncludeBuffer));
            Assert.Equal(PossibleResults.OkCancel, this.Popup.LastArgs.PossibleButtons);

            // On Cancel the answer data is ignored. The result holds the defaults: empty periods
            // and IncludeBuffer true. The initial XML's three elements sent to the popup hold the
            // same defaults.
            this.Popup.Answer = MessageResult.Cancel;
            var cancelled = dialog.ShowExportFinancialPeriodParamsDialog();

            Assert.Equal((false, "", "", true), (cancelled.Approved, cancelled.PeriodFrom, cancelled.PeriodTo, cancelled.IncludeBuffer));
            var initial = System.Xml.Linq.XElement.Parse(this.Popup.LastArgs.InitialData);
            Assert.Equal(new[] { "", "", "true" }, initial.Elements().Select(e => e.Value));
        }

        [Fact]
        public void ValidationOfTheDialogsPeriod()
        {
            this.host.Resolve<IExportParamsDialogUIService>().ShowExportFinancialPeriodParamsDialog();
            // The service comes from the popup's last arguments, so the dialog has to be shown
            // first.
            var service = this.Popup.LastArgs.DataOperationsService;
            OperationResult Validate(string data) => service.ExecuteOperation(new ExecuteOperationArgs { OperationName = "Validation", DataXPath = "/ExportFinancialPeriodParams", Data = data });

            // Errors are keyed by the field's XPath. An empty date fails conversion just as text
            // does, and a start later than the end is reported on PeriodFrom.
            Assert.Equal(new[] { "Nie można przekonwertować wartości z pola 'Okres od' na datę" }, Validate(Data("abc", "2025-01-31")).Errors["/ExportFinancialPeriodParams/PeriodFrom"]);
            Assert.Equal(new[] { "Nie można przekonwertować wartości z pola 'Okres do' na datę" }, Validate(Data("2025-01-01", "")).Errors["/ExportFinancialPeriodParams/PeriodTo"]);
            Assert.Equal(new[] { "Okres w polu 'Okres od' nie może być późniejszy niż 'Okres do'" }, Validate(Data("2025-02-01", "2025-01-31")).Errors["/ExportFinancialPeriodParams/PeriodFrom"]);
            Assert.Empty(Validate(Data("2025-01-01", "2025-01-31")).Errors);
            // Validation is the only operation offered, and Update cannot run.
            Assert.False(service.CanExecuteOperation(new ExecuteOperationArgs { OperationName = "Update" }).CanExecute);
            Assert.Equal("Validation", service.GetOperations("/ExportFinancialPeriodParams").Single().Name);
        }
    }
}
