/*
 * Lets a KeyValuePair be deconstructed, as in foreach (var (key, value) in dictionary), by copying
 * Key and Value out.
 */
using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus
{
    /// <summary>
    /// net48 的 KeyValuePair 没有 Deconstruct
    /// </summary>
    internal static class KeyValuePairExtensions
    {
        internal static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
