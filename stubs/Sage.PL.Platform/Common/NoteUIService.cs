// Stand-in for the host's notes window (Sage.PL.Common.Interfaces): no window is shown; it keeps the
// notes it was asked to open.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    public interface INoteUIService
    {
        /// <summary>
        /// Opens the note of the declaration.
        /// </summary>
        void ShowDeclarationNoteDialog(string declarationName, string period, int declarationId);
    }

    public class NoteUIService : INoteUIService
    {
        public List<int> OpenedDeclarationNotes { get; } = new List<int>();

        public void ShowDeclarationNoteDialog(string declarationName, string period, int declarationId) => this.OpenedDeclarationNotes.Add(declarationId);
    }
}
