// Stand-in for the host's notes window (Sage.PL.Common.Interfaces): no window is shown.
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
        public void ShowDeclarationNoteDialog(string declarationName, string period, int declarationId)
        {
        }
    }
}
