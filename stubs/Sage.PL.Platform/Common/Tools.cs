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
