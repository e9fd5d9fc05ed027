/*
 * Runs the export of tax exchange rate differences to PDF. It asks for a period through a dialog,
 * then for a save path, then shows a busy indicator. The file is written on a thread-pool thread
 * by the export service. A continuation on the caller's synchronization context hides the
 * indicator and then either logs and shows the error or offers to open the file.
 * ExportExchangeRateDifferencesForJpkKrPdToPDF returns as soon as the work is started.
 */
using Microsoft.Extensions.Logging;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
	public class EDPEntriesExportUIService : IEDPEntriesExportUIService
	{
		private readonly IShowMessage _showMessage;
		private readonly IAppBusyUIService _appBusyUIService;
		private readonly ILogger _logger;

		private readonly IExportParamsDialogUIService _paramsDialogUIService;
		private readonly IEDPEntriesExportService _edpEntriesExportService;

		public EDPEntriesExportUIService(IExportParamsDialogUIService paramsDialogUIService, 
													IEDPEntriesExportService edpEntriesExportService, 
													IShowMessage showMessage,
													IAppBusyUIService appBusyUIService,
													ILogger<EDPEntriesExportUIService> logger)
		{
			_paramsDialogUIService = paramsDialogUIService;
			_edpEntriesExportService = edpEntriesExportService;
			_showMessage = showMessage;
			_appBusyUIService = appBusyUIService;
			_logger = logger;
		}

		public void ExportExchangeRateDifferencesForJpkKrPdToPDF()
		{
			ExportFinancialPeriodArgs result = _paramsDialogUIService.ShowExportFinancialPeriodParamsDialog();
			// Both early returns happen before ShowAppBusy, so cancelling the dialog or the save
			// prompt never leaves the indicator shown.
			if (!result.Approved)
			{
				return;
			}

			string exportPath = GetExportPath(result);
			if (string.IsNullOrEmpty(exportPath))
			{
				return;
			}

			_appBusyUIService.ShowAppBusy("Trwa zapis danych...");

			// TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has
			// no synchronization context, so this must be called from the UI thread. The
			// continuation then runs there and can touch dialogs.
			ExportToPdfAsync(result.PeriodFrom, result.PeriodTo, result.IncludeBuffer, exportPath).ContinueWith(t =>
			{
				_appBusyUIService.HideAppBusy();

				if (t.IsFaulted)
				{
					_logger.LogError(t.Exception, t.Exception?.Message);
					// GetBaseException unwraps the AggregateException from the faulted task, so
					// the user sees the inner error's message.
					_showMessage.ShowError(t.Exception?.GetBaseException().GetMessage());
					return;
				}
				if (!t.IsCanceled)
				{
					var showMessageResult = _showMessage.ShowQuestion("Zakończono eksport danych do PDF.\nCzy chcesz otworzyć plik?");
					if (showMessageResult == MessageResult.Yes)
					{
						try
						{
							Process.Start(exportPath);
						}
						catch (Exception e)
						{
							_showMessage.ShowError("Nie można otworzyć pliku: " + e.Message);
						}
					}
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		private string GetExportPath(ExportFinancialPeriodArgs result)
		{
			// The period texts are joined as given, in the form From-To, to suggest the file name.
			// The dialog starts in the user's Personal folder.
			var initialFileName = "Roznice_kursowe_podatkowe_do_JPK_KR_PD_" + result.PeriodFrom + "-" + result.PeriodTo;
			var initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			return ExportDataHelper.GetSavePathPdf(_showMessage, initialFileName, initialDirectory);
		}

		private async Task ExportToPdfAsync(string periodFrom, string periodTo, bool includeBuffer, string exportPath)
		{
			await Task.Run(() =>
			{
				// File.Create overwrites an existing file. The using block closes the stream even
				// when the export throws, which can leave a partial file behind.
				using (var fileStream = File.Create(exportPath))
				{
					_edpEntriesExportService.ExportExchangeRateDifferencesToPdf(periodFrom, periodTo, includeBuffer, fileStream);
				}
			});
		}
	}
}
