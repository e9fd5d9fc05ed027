// Stand-in for DevExpress.Xpf.Core and the printing namespaces.
namespace DevExpress.Xpf.Core
{
    // The core WPF controls; the declarations form uses none of them.
    internal static class CoreControls
    {
    }
}

namespace DevExpress.Printing
{
    // The printing core; the per-month view takes none of its types.
    internal static class PrintingCore
    {
    }
}

namespace DevExpress.Xpf.Printing
{
    // The WPF printing; the per-month view takes none of its types.
    internal static class PrintingControls
    {
    }
}
