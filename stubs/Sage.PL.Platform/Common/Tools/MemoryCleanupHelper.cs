// Stand-in for the host's memory cleanup after large exports (Sage.PL.Common.Tools).
using System;

namespace Sage.PL.Common.Tools
{
    public static class MemoryCleanupHelper
    {
        public static void Collect(bool waitForFinalizers = true)
        {
            GC.Collect();
            if (waitForFinalizers)
            {
                GC.WaitForPendingFinalizers();
            }
        }
    }
}
