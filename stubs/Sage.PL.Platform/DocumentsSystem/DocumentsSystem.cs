// Stand-in for the host platform's documents system definitions (Sage.PL.DocumentsSystem.Definitions).
namespace Sage.PL.DocumentsSystem.Definitions
{
    // The markers tree takes none of its types.
    internal static class DocumentsSystemDefinitions
    {
    }
}
