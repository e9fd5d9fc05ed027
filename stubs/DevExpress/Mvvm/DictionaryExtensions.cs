// Stand-in for the DevExpress MVVM dictionary tool (DevExpress.Mvvm.Native).
using System.Collections.Generic;

namespace DevExpress.Mvvm.Native
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key; the type's default when there is none.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            => dictionary.TryGetValue(key, out TValue value) ? value : default;
    }
}
