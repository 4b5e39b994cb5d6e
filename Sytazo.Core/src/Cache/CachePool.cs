/*
 * Caches values by key: on a miss the indexer calls the virtual Create, stores the result in a
 * plain or concurrent dictionary and returns it. The map subclass overrides Create to choose a
 * per-key creator before the fallback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Sytazo.Cache
{
    /// <summary>
    /// 缓存池：第一次取某个键的值时调用创建方法，之后返回缓存的值。
    /// </summary>
    public class CachePool<TKey, TValue>
    {
        private readonly Func<TKey, TValue> _create;
        private readonly IDictionary<TKey, TValue> _cache;

        /// <param name="create">键未缓存时创建值的方法。</param>
        /// <param name="threadSafe">是否允许多个线程同时读写。</param>
        public CachePool(Func<TKey, TValue> create, bool threadSafe = false)
        {
            _create = create;
            _cache = threadSafe ? new ConcurrentDictionary<TKey, TValue>() : new Dictionary<TKey, TValue>();
        }

        public TValue this[TKey key]
        {
            get
            {
                if (_cache.TryGetValue(key, out var value)) return value;
                value = Create(key);
                // Racing threads may each create a value; the last one stored is kept.
                _cache[key] = value;
                return value;
            }
        }

        /// <summary>
        /// Called only on a cache miss, so subclasses override this to decide how a missing value
        /// is made.
        /// </summary>
        protected virtual TValue Create(TKey key) => _create(key);
    }

    /// <summary>
    /// 按键给出各自创建方法的缓存池；未给出创建方法的键使用后备方法。
    /// </summary>
    public class CachePoolValueMap<TKey, TValue> : CachePool<TKey, TValue>
    {
        private readonly Dictionary<TKey, Func<TKey, TValue>> _creators = new Dictionary<TKey, Func<TKey, TValue>>();

        public CachePoolValueMap(Func<TKey, TValue> fallback) : base(fallback)
        {
        }

        /// <summary>
        /// 设置某个键的创建方法。
        /// </summary>
        public new Func<TKey, TValue> this[TKey key]
        {
            // This set-only indexer hides the base getter, so reading values through a
            // CachePoolValueMap reference needs a cast to CachePool. A creator set after its key
            // is cached is never called.
            set => _creators[key] = value;
        }

        /// <summary>
        /// Example: with a creator set only for "a", key "a" uses it and key "b" goes to the
        /// fallback.
        /// </summary>
        protected override TValue Create(TKey key) =>
            _creators.TryGetValue(key, out var create) ? create(key) : base.Create(key);
    }
}
