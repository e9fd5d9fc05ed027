// Stand-in for the host's collection helpers (Sage.PL.Common.Controls.Helpers): they do that work for real.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sage.PL.Common.Controls.Helpers
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, so the collection tells of each.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
