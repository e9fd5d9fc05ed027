// Stand-in for DevExpress.Mvvm.Native; the tree expanders take none of its types.
namespace DevExpress.Mvvm.Native
{
    internal static class MvvmNative
    {
    }
}
