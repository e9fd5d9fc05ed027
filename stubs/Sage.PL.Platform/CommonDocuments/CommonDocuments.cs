// Stand-in for the host platform's common documents models namespace (Sage.PL.CommonDocuments.Shared.Models).
namespace Sage.PL.CommonDocuments.Shared.Models
{
    // The common documents models; the markers tree takes none of them.
    internal static class CommonDocumentsModels
    {
    }
}
