/*
 * Shows the export-parameters popup and turns its outcome into ExportFinancialPeriodArgs. A DTO
 * created from the data metadata supplies the popup's initial XML. The popup gets a new
 * ExportFinancialPeriodParamsDataOperationsService to run its validation. When the user confirms
 * with OK, the DTO is rebuilt from the popup's result data, and the returned args carry the OK
 * flag together with both period values and the buffer flag.
 */
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Enums;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Metadata;
using Sage.PL.FK.Api.ViewLayer.Metadata.Services;
using ExportFinancialPeriodParams = Sage.PL.FK.Api.ViewLayer.Metadata.DTO.ExportFinancialPeriodParams;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    public class ExportParamsDialogsUIService : IExportParamsDialogUIService
    {
        private readonly IMetadataDTOFactory metadataDTOFactory;
        private readonly IPopupUIService _popupUIService;

        public ExportParamsDialogsUIService(IMetadataDTOFactory metadataDTOFactory, IPopupUIService popupUIService)
        {
            this.metadataDTOFactory = metadataDTOFactory;
            _popupUIService = popupUIService;
        }

        public ExportFinancialPeriodArgs ShowExportFinancialPeriodParamsDialog()
        {
            #region Przygotowanie wartości do wyświetlenia dialogu
            var dataMetadata = MetadataResources.ExportFinancialPeriodParamsDataMetadata;
            var uiMetadata = MetadataResources.ExportFinancialPeriodParamsUIMetadata;

            // This DTO supplies InitialData and is also the source of the returned values whenever
            // the popup does not end with OK.
            var dataDto = metadataDTOFactory.CreateFromMetadata<ExportFinancialPeriodParams>(dataMetadata);

            var args = new PopupServiceArgs
            {
                DataMetadata = dataMetadata,
                UiMetadata = uiMetadata,
                DataOperationsService = new ExportFinancialPeriodParamsDataOperationsService(metadataDTOFactory),
                PossibleButtons = PossibleResults.OkCancel,
                InitialData = dataDto.Xml,
            };

            var presentationArgs = new PopupServicePresentationArgs
            {
                Title = "Parametry eksportu danych",
                Name = "ExportFinancialPeriodParams",
                LayoutType = WindowLayoutType.LocationByX,
                WindowType = WindowType.ValidationWindow,
                Width = 350,
                Height = 100,
                IsSingleInstanceWindow = true,
            };

            // The same name is used both as the Show key and as presentationArgs.Name.
            var popupFormServiceResult = _popupUIService.Show("ExportFinancialPeriodParams", presentationArgs, args);
            #endregion

            // On any result other than OK, isOk stays false and the returned values come from the
            // metadata-built DTO rather than from user input.
            bool isOk = false;
            if (popupFormServiceResult.OperationResult == MessageResult.OK)
            {
                dataDto = metadataDTOFactory.CreateFromData<ExportFinancialPeriodParams>(popupFormServiceResult.ResultData);
                isOk = true;
            }
            return new ExportFinancialPeriodArgs(
                isOk, 
                dataDto.PeriodFrom.Value, 
                dataDto.PeriodTo.Value,
                dataDto.IncludeBuffer.Value);
        }
    }
}
