/*
 * Deduplicates equal strings: Intern returns the first instance stored for a value, so callers can
 * share one reference, and concurrent calls are allowed.
 */
using System.Collections.Concurrent;

namespace Sytazo.Storage.Optimizations
{
    /// <summary>
    /// DocumentSaveInfo字符串缓存型
    /// </summary>
    internal class DocumentSaveInfoStringPool
    {
        private readonly ConcurrentDictionary<string, string> _instances = new ConcurrentDictionary<string, string>();

        public string Intern(string stringInstance)
        {
            return _instances.GetOrAdd(stringInstance, s => s);
        }
    }
}
