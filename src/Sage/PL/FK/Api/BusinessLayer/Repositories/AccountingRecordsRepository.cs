/*
 * Holds account-record notes in memory, keyed by the note's idExt, so each record has at most one
 * note.
 */
using System.Collections.Concurrent;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Zapisy księgowe i ich notatki; notatki trzymane w pamięci wg identyfikatora zapisu
    /// </summary>
    public class AccountingRecordsRepository : IAccountingRecordsRepository, IAccountingRecordsRepositoryNote
    {
        private readonly ConcurrentDictionary<int, NotesDTO> notes = new ConcurrentDictionary<int, NotesDTO>();

        public NotesDTO ReadNote(int recordId)
        {
            // Returns null, not an exception, when no note is stored for the id.
            return this.notes.TryGetValue(recordId, out NotesDTO note) ? note : null;
        }

        public void CreateNote(NotesDTO note)
        {
            // Indexer assignment adds or overwrites, so CreateNote and UpdateNote behave the same
            // whether or not the id already has a note.
            this.notes[note.idExt] = note;
        }

        public void UpdateNote(NotesDTO note)
        {
            this.notes[note.idExt] = note;
        }

        public void DeleteNote(NotesDTO note)
        {
            // Removing an id that has no note does nothing.
            this.notes.TryRemove(note.idExt, out _);
        }
    }
}
