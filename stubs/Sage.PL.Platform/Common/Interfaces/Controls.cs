// Stand-in for the host's control contracts (Sage.PL.Common.Interfaces.Controls).
namespace Sage.PL.Common.Interfaces.Controls
{
    // The control contracts; the OSS data view takes none of them.
    internal static class ControlContracts
    {
    }
}
