// Stand-in for the host's collection helpers (Sage.PL.Common.Controls.Helpers).
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Controls.Helpers
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }
}
