/*
 * Shows the "AccountNote" form as an OK/Cancel popup. The incoming text and flag are written into
 * an AccountNote DTO whose XML seeds the popup. On OK, the returned data is parsed back into a new
 * AccountNote to read the edited values.
 */
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okno notatki (formularz AccountNote: treść i notatka ważna)
    /// </summary>
    internal static class NoteDialog
    {
        private const string FormName = "AccountNote";

        /// <summary>
        /// Pokazuje notatkę; zwraca, czy ją zatwierdzono, i jej treść i ważność po zmianie
        /// </summary>
        public static (bool result, string note, bool isImportant) Show(IPopupUIService popupUIService, IMetadataDTOFactory metadataDTOFactory,
            string title, string note, bool isImportant)
        {
            var accountNote = new AccountNote();
            accountNote.NoteDescription.Value = note;
            accountNote.IsImportantNote.Value = isImportant;
            PopupServiceResult result = popupUIService.Show(FormName,
                new PopupServicePresentationArgs { Title = title, Name = FormName },
                new PopupServiceArgs { InitialData = accountNote.Xml, PossibleButtons = PossibleResults.OkCancel });
            // Any result other than OK returns false together with the values that were passed in.
            if (result.OperationResult != MessageResult.OK)
            {
                return (false, note, isImportant);
            }

            // On OK, the popup's result data is parsed through the metadata factory, and the
            // edited values are read from the new object.
            accountNote = metadataDTOFactory.CreateFromData<AccountNote>(result.ResultData);
            return (true, accountNote.NoteDescription.Value, accountNote.IsImportantNote.Value);
        }
    }
}
