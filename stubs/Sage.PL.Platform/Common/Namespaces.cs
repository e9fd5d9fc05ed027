// Stand-ins for host namespaces that the view layer names without using their types.
namespace Sage.PL.Common.Tools.TreeViewModel
{
    internal static class TreeViewModelNamespace
    {
    }
}

namespace Sage.PL.Common.Metadata.Application.Contract.DataTable
{
    internal static class DataTableNamespace
    {
    }
}
