// Stand-in for the host platform's definitions, resources and telemetry namespaces
// (Sage.PL.Common.Definitions, Sage.PL.Common.Metadata.Resources, Sage.PL.Common.Interfaces.Telemetry).
namespace Sage.PL.Common.Definitions.LanguageExtensions
{
    // The markers tree takes none of its types.
    internal static class LanguageExtensions
    {
    }
}

namespace Sage.PL.Common.Metadata.Resources.Views
{
    // The texts of the host's views; the markers tree takes none of them.
    internal static class ViewsResources
    {
    }
}

namespace Sage.PL.Common.Interfaces.Telemetry
{
    // The markers tree takes none of its types.
    internal static class TelemetryInterfaces
    {
    }
}
