// Stand-in for the maker's server connection (Lorvomex.Common.Defs): it holds the current session.
using Sage.PL.Common.Tools;

namespace Lorvomex.Common.Defs
{
    /// <summary>
    /// The server the host is connected to.
    /// </summary>
    public static class FCommonServer
    {
        /// <summary>
        /// The current working session, as the host set it.
        /// </summary>
        public static ServerSession CurrentSession { get; set; } = new ServerSession();
    }
}
