using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    /// <summary>
    /// Rozszerzenia kolekcji używane przez drzewa i kartoteki
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Wykonuje akcję dla każdego elementu
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
