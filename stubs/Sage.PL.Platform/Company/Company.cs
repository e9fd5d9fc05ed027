// Stand-in for the host platform's company namespace (Sage.PL.Company.Interfaces).
namespace Sage.PL.Company.Interfaces
{
    // The markers tree takes none of its types.
    internal static class CompanyInterfaces
    {
    }
}
