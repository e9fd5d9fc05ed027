// Stand-ins for the e-archive namespaces that the turnovers tree view imports and takes no type from.
namespace Symfonia.PL.Common.eArchive.DTO
{
    internal static class EArchiveDTO
    {
    }
}

namespace Symfonia.PL.Common.eArchive.Enums
{
    internal static class EArchiveEnums
    {
    }
}
