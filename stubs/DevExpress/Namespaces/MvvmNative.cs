// Stand-in for the DevExpress.Mvvm.Native namespace; the view layer names it without using its types.
namespace DevExpress.Mvvm.Native
{
    internal static class MvvmNativeNamespace
    {
    }
}
