// Stand-in for the host platform's common documents namespaces (Sage.PL.CommonDocuments.*).
namespace Sage.PL.CommonDocuments.Client
{
    // The common documents client; the markers tree takes none of its types.
    internal static class CommonDocumentsClient
    {
    }
}

namespace Sage.PL.CommonDocuments.Shared.Models
{
    // The common documents models; the markers tree takes none of them.
    internal static class CommonDocumentsModels
    {
    }
}
