/*
 * Attaches one string pool to any object without keeping that object alive; the pool is created on
 * first request and can be collected along with the object.
 */
using System.Runtime.CompilerServices;

namespace Sytazo.Storage.Optimizations
{
    /// <summary>
    /// DocumentSaveInfo内存优化器
    /// </summary>
    internal static class DocumentSaveInfoMemoryReducer
    {
        private static ConditionalWeakTable<object, DocumentSaveInfoStringPool> PoolTable { get; } = new ConditionalWeakTable<object, DocumentSaveInfoStringPool>();

        public static DocumentSaveInfoStringPool GetStringValuePool(this object instanceThatAttachedTo)
        {
            return PoolTable.GetOrCreateValue(instanceThatAttachedTo);
        }
    }
}
