// Stand-in for the host's notes window (Sage.PL.Common.Interfaces): its contract; the host supplies the window.
namespace Sage.PL.Common.Interfaces
{
    public interface INoteUIService
    {
        /// <summary>
        /// Opens the note of the declaration.
        /// </summary>
        void ShowDeclarationNoteDialog(string declarationName, string period, int declarationId);
    }
}
