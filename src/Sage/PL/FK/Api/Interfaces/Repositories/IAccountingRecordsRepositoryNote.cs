using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Notatki do zapisów księgowych
    /// </summary>
    public interface IAccountingRecordsRepositoryNote
    {
        /// <summary>
        /// Notatka zapisu, <c>null</c> gdy jej nie ma
        /// </summary>
        NotesDTO ReadNote(int recordId);

        void CreateNote(NotesDTO note);

        void UpdateNote(NotesDTO note);

        void DeleteNote(NotesDTO note);
    }
}
