// Stand-ins for host namespaces that the turnovers tree view imports and takes no type from.
namespace Sage.PL.Common.Application.Interfaces
{
    internal static class ApplicationInterfaces
    {
    }
}

namespace Sage.PL.Common.Interfaces.OutsideElements
{
    internal static class OutsideElements
    {
    }
}
