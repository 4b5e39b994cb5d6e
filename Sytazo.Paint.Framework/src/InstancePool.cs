/*
 * Keeps weak references, per concrete type, to the instances it has created. It hands back the
 * first live one that the optional filter accepts, or else creates and records a new one. Returned
 * instances stay in the pool, so the filter decides whether an instance may be handed out again.
 * Without a filter, the same live instance is returned every time.
 */
using System;
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 类型自安全的实例池
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class InstancePool<T> where T : class
    {
        /// <summary>
        /// Keyed by the requested concrete type. Only weak references are held, so the pool does
        /// not keep instances alive.
        /// </summary>
        [NotNull]
        private readonly Dictionary<Type, List<WeakReference<T>>> _instances;
        /// <summary>
        /// Null means every live instance is acceptable.
        /// </summary>
        [CanBeNull]
        private readonly Predicate<T> _filter;

        public InstancePool()
        {
            _instances = new Dictionary<Type, List<WeakReference<T>>>();
        }

        public InstancePool([NotNull] Predicate<T> filter)
            : this()
        {
            _filter = filter ?? throw new ArgumentNullException(nameof(filter));
        }

        [NotNull]
        public TActual Get<TActual>()
            where TActual : class, T, new()
        {
            if (!_instances.TryGetValue(typeof(TActual), out var list))
            {
                list = new List<WeakReference<T>>();
                var instance = CreateInstance<TActual>();
                list.Add(new WeakReference<T>(instance));
                _instances.Add(typeof(TActual), list);
                return instance;
            }

            return GetFromPool<TActual>(list);
        }

        [NotNull]
        private TActual GetFromPool<TActual>([NotNull] List<WeakReference<T>> list)
            where TActual : class, T, new()
        {
            TActual result = default;
            var toRemoved = new List<WeakReference<T>>();

            foreach (var weakReference in list)
            {
                var isSuccess = weakReference.TryGetTarget(out var t);

                // Once a result is found, the loop keeps going only to collect dead references.
                if (result is null)
                {
                    if (isSuccess && Filter(t))
                    {
                        result = (TActual)t;
                    }
                }
                if (!isSuccess)
                {
                    toRemoved.Add(weakReference);
                }
            }

            // Dead references are removed after the loop because changing the list inside foreach
            // would throw.
            list.RemoveAll(toRemoved.Contains);

            if (result is null)
            {
                result = CreateInstance<TActual>();
                list.Add(new WeakReference<T>(result));
            }

            return result;
        }

        [NotNull]
        private TActual CreateInstance<TActual>() where TActual : class, T, new()
        {
            var instance = new TActual();
            // A new instance must pass the filter; otherwise every later request would create yet
            // another instance, so this throws InvalidOperationException instead.
            if (!Filter(instance))
            {
                throw new InvalidOperationException("实例池中新创建的实例被认为不满足获取实例的条件，这可能是实例是否可用的判定条件过于苛刻。如果依然决定继续获取实例，可能导致无限创建实例并最终导致资源耗尽。请检查传入构造函数中的 filter 参数是否被正确实现。");
            }

            return instance;
        }

        private bool Filter([NotNull] T instance)
        {
            return _filter is null || _filter(instance);
        }
    }
}
