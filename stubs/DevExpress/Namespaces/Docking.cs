// Stand-in for the DevExpress.Xpf.Docking namespace; the view layer names it without using its types.
namespace DevExpress.Xpf.Docking
{
    internal static class DockingNamespace
    {
    }
}
