// Stand-in for DevExpress.Data.TreeList; the tree expand conditions take none of its types.
namespace DevExpress.Data.TreeList
{
    internal static class TreeListData
    {
    }
}
