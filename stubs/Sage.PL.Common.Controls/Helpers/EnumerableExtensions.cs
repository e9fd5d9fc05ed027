// Stand-in for the host control library's collection helpers (Sage.PL.Common.Controls.Helpers).
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Controls.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action for each item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }
}
