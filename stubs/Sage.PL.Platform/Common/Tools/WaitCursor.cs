// Stand-in for the host's wait cursor (Sage.PL.Common.Tools): nothing is drawn.
using System;

namespace Sage.PL.Common.Tools
{
    public class WaitCursor : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
