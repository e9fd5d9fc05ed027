// Stand-in for the host's card index layout update (Sage.PL.Common.Application): while a layout is
// restored, the scope is active.
using System;

namespace Sage.PL.Common.Application
{
    public sealed class CardIndexLayoutUpdateScope : IDisposable
    {
        [ThreadStatic]
        private static int depth;

        public CardIndexLayoutUpdateScope()
        {
            depth++;
        }

        public static bool IsActive => depth > 0;

        public void Dispose() => depth--;
    }
}
