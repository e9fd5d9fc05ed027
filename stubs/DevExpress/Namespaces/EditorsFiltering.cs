// Stand-in for the DevExpress.Xpf.Editors.Filtering namespace; the view layer names it without using its types.
namespace DevExpress.Xpf.Editors.Filtering
{
    internal static class EditorsFilteringNamespace
    {
    }
}
