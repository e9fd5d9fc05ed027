// Stand-in for the maker's cloud view layer namespace (Lorvomex.Business.Cloud.ViewLayer.Interfaces).
namespace Lorvomex.Business.Cloud.ViewLayer.Interfaces
{
    // The markers tree takes none of its types.
    internal static class CloudViewLayerInterfaces
    {
    }
}
