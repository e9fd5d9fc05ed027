// Stand-in for DevExpress.Xpf.Core.
namespace DevExpress.Xpf.Core
{
    // The core WPF controls; the declarations form uses none of them.
    internal static class CoreControls
    {
    }
}
