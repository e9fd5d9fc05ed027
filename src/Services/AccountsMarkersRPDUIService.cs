/*
 * Drives the RPD window. It loads the current year's RPD items through IAccountsMarkersRPDService
 * and maps them to view rows. It asks in a popup whether buffered records count, recomputes final
 * amounts, maps the rows back for saving and edits a single item's note. The caller owns the row
 * list, and CalculateRPDAmounts changes those rows in place.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Prism.Ioc;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okno rozliczenia podatku dochodowego (RPD): pozycje bieżącego roku, parametry wyliczenia, kwoty ostateczne, zapis, notatki
    /// </summary>
    public class AccountsMarkersRPDUIService : IAccountsMarkersRPDUIService
    {
        /// <summary>
        /// Serves as the popup name and also forms the container key "/" + name for the
        /// data-operations service, so changing it changes both.
        /// </summary>
        private const string ParametersName = "AccountsMarkersRPDParameters";

        private readonly IAccountsMarkersRPDService rpdService;
        private readonly IDateProvider dateProvider;
        private readonly IMapper mapper;
        private readonly IPopupUIService popupUIService;
        private readonly IMetadataDTOFactory metadataDTOFactory;
        private readonly IContainerProvider container;

        public AccountsMarkersRPDUIService(IAccountsMarkersRPDService rpdService, IDateProvider dateProvider, IFactory<IMapper> mapperFactory,
            IPopupUIService popupUIService, IMetadataDTOFactory metadataDTOFactory, IContainerProvider container)
        {
            this.rpdService = rpdService;
            this.dateProvider = dateProvider;
            // The mapper is taken from the factory once and reused for every mapping.
            this.mapper = mapperFactory.Get();
            this.popupUIService = popupUIService;
            this.metadataDTOFactory = metadataDTOFactory;
            this.container = container;
        }

        public IEnumerable<AccountsMarkersRPDRow> GetRPDWithAmountsRows()
        {
            // Always uses the date provider's current year. ToList fixes the mapped rows so that
            // re-enumerating does not create fresh copies.
            return this.rpdService.ReadRPDData(this.dateProvider.GetCurrentYearId()).Select(d => this.mapper.Map<AccountsMarkersRPDRow>(d)).ToList();
        }

        public (bool success, bool includeBufferData) ShowRPDCalculationParameters(bool includeBufferData)
        {
            var parameters = new AccountsMarkersRPDParameters();
            parameters.IncludeBufferData.Value = includeBufferData;
            PopupServiceResult result = this.popupUIService.Show(ParametersName,
                new PopupServicePresentationArgs { Title = "Parametry wyliczenia kwot RPD", Name = ParametersName },
                new PopupServiceArgs
                {
                    InitialData = parameters.Xml,
                    DataOperationsService = this.container.Resolve<IDataOperationsService>("/" + ParametersName),
                    PossibleButtons = PossibleResults.OkCancel
                });
            // On any result other than OK, the caller's flag comes back unchanged with success
            // false.
            if (result.OperationResult != MessageResult.OK)
            {
                return (false, includeBufferData);
            }

            // Rebuilds the parameters object from the returned data to read the chosen flag.
            return (true, this.metadataDTOFactory.CreateFromData<AccountsMarkersRPDParameters>(result.ResultData).IncludeBufferData.Value);
        }

        /// <summary>
        /// Relies on row order: each main row is reset and then collects the rows after it, up to
        /// the next main row. Example: main, A (calculated 100, no correction), B (no calculated
        /// amount, correction -20) gives A 100, B -20 and main 80. Rows before the first main row
        /// get amounts but add to no main row.
        /// </summary>
        public void CalculateRPDAmounts(List<AccountsMarkersRPDRow> rows)
        {
            AccountsMarkersRPDRow main = null;
            foreach (AccountsMarkersRPDRow row in rows)
            {
                if (row.IsMain)
                {
                    main = row;
                    main.FinalAmount = 0m;
                    continue;
                }

                // A missing calculated or correction amount counts as 0.
                row.FinalAmount = (row.CalculatedAmount ?? 0m) + (row.CorrectionAmount ?? 0m);
                if (main != null)
                {
                    main.FinalAmount += row.FinalAmount;
                }
            }
        }

        public void SaveRPDData(List<AccountsMarkersRPDRow> rows)
        {
            this.rpdService.SaveRPDData(rows.Select(r => this.mapper.Map<AccountMarkersRPDDTO>(r)).ToList());
        }

        public (bool result, string note, bool isImportant) ShowRPDNoteDialog(short yearId, string symbol, string title)
        {
            // Re-reads the whole year to find the symbol. If no item matches, the dialog opens
            // with no note and not important.
            AccountMarkersRPDDTO row = this.rpdService.ReadRPDData(yearId).FirstOrDefault(r => r.Symbol == symbol);
            var result = NoteDialog.Show(this.popupUIService, this.metadataDTOFactory, title, row?.Note, row?.IsImportantNote == true);
            // The note is saved only when the dialog is confirmed. The tuple is returned either
            // way.
            if (result.result)
            {
                this.rpdService.SaveRPDNote(yearId, symbol, result.note, result.isImportant);
            }

            return result;
        }
    }
}
