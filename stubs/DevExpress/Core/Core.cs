// Stand-in for the DevExpress.Printing namespace.
namespace DevExpress.Printing
{
    // The printing core; the per-month view takes none of its types.
    internal static class PrintingCore
    {
    }
}
