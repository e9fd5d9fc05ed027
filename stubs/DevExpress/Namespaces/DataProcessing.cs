// Stand-in for the DevExpress.DataProcessing namespace; the view layer names it without using its types.
namespace DevExpress.DataProcessing
{
    internal static class DataProcessingNamespace
    {
    }
}
