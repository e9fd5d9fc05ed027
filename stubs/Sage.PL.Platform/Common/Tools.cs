// Stand-in for the host platform's session data (Sage.PL.Common.Tools).
using System;

namespace Sage.PL.Common.Tools
{
    /// <summary>
    /// The host's working session.
    /// </summary>
    public class ServerSession
    {
        public Guid SessionId { get; set; } = Guid.NewGuid();
    }
}

namespace Sage.PL.Common.Tools.Extensions
{
    // The host's extension methods; the view layer calls none of them.
    internal static class ToolsExtensions
    {
    }
}

namespace Sage.PL.Common.Types.Globalization
{
    // The host's globalization types; the view layer names none of them.
    internal static class GlobalizationTypes
    {
    }
}
