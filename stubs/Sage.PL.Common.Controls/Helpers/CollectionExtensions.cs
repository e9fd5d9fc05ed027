// Stand-in for the host's collection tool (Sage.PL.Common.Controls.Helpers).
using System.Collections.Generic;

namespace Sage.PL.Common.Controls.Helpers
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, so an observable collection tells of each.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
