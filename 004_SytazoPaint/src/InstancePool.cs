/*
 * Keeps, for each requested type, a list of weak references to instances; Get returns the first
 * live instance that passes the optional filter, otherwise creates one through the parameterless
 * constructor and adds it. A type that yields no instance on its first request is stored with a
 * null list, so later requests return null without trying again. Weak references let instances be
 * collected, and collected entries are removed as lookups pass over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint
{
    /// <summary>
    /// 提供一组可供查询的实例列表。
    /// </summary>
    /// <typeparam name="T">实例的类型。</typeparam>
    public class InstancePool<T> where T : class
    {
        private readonly Dictionary<Type, List<WeakReference<T>>> _poolDictionary;
        private readonly Predicate<T> _filter;

        /// <summary>
        /// 初始化 <see cref="InstancePool{T}"/> 类的新实例。
        /// </summary>
        public InstancePool()
        {
            this._poolDictionary = new Dictionary<Type, List<WeakReference<T>>>();
        }

        /// <summary>
        /// 初始化 <see cref="InstancePool{T}"/> 类的新实例并设置筛选器。
        /// </summary>
        /// <param name="filter">用于指定检查每个实例的条件的委托。</param>
        public InstancePool(Predicate<T> filter) : this()
        {
            this._filter = filter;
        }

        private bool Filter(T instance)
        {
            // Without a filter every live instance qualifies.
            return this._filter == null || this._filter(instance);
        }

        /// <summary>
        /// Also returns null when the created object is not a T, because of the as cast; Get treats
        /// both cases alike.
        /// </summary>
        private T CreateInstance(Type type)
        {
            // 类型没有无参数构造函数时不进行动态创建实例处理
            return type.GetConstructor(Type.EmptyTypes) == null ? default(T) : Activator.CreateInstance(type) as T;
        }

        /// <summary>
        /// 从池中获取指定类型的一个实例。
        /// </summary>
        /// <typeparam name="TActual">指定的实例的实际类型。</typeparam>
        /// <returns>指定类型的一个实例。</returns>
        /// <remarks>
        /// 如果找到多个满足筛选条件的实例，将只返回其中第一个实例。
        /// 如果没有找到实例，将构造一个新的实例并加入池中。
        /// 构造实例时调用无参数构造函数，类型没有无参数构造函数时返回 null。
        /// 获取的实例以 <see cref="T"/> 强制类型转换，返回是失败时返回 null。
        /// </remarks>
        public T Get<TActual>()
        {
            return this.Get(typeof(TActual));
        }

        /// <summary>
        /// 从池中获取一个实例。
        /// </summary>
        /// <param name="type">返回的实例实际类型。</param>
        /// <returns>与 <paramref name="type"/> 有关的一个实例。</returns>
        /// <remarks>
        /// 如果找到多个满足筛选条件的实例，将只返回其中第一个实例。
        /// 如果没有找到实例，将构造一个新的实例并加入池中。
        /// 构造实例时调用无参数构造函数，类型没有无参数构造函数时返回 null。
        /// 获取的实例以 <see cref="T"/> 强制类型转换，返回是失败时返回 null。
        /// </remarks>
        public T Get(Type type)
        {
            if (type == null)
            {
                return default(T);
            }

            if (!this._poolDictionary.TryGetValue(type, out var listReferences))
            {
                listReferences = new List<WeakReference<T>>();
                var target = this.CreateInstance(type);
                if (target == null)
                {
                    this._poolDictionary.Add(type, null);
                    return target;
                }

                listReferences.Add(new WeakReference<T>(target));
                this._poolDictionary.Add(type, listReferences);
                return target;
            }

            if (listReferences == null)
            {
                return default(T);
            }

            var result = default(T);
            var dead = new List<WeakReference<T>>();
            foreach (var item in listReferences)
            {
                var success = item.TryGetTarget(out var target);
                // The first live instance that passes the filter wins; instances that fail it stay
                // in the list.
                if (target != null && this.Filter(target))
                {
                    result = target;
                    break;
                }

                if (success == false)
                {
                    dead.Add(item);
                }
            }

            // Only entries visited before the break are pruned, so dead references after a match
            // remain until a later scan.
            listReferences.RemoveAll(dead.Contains);
            if (result == null)
            {
                // If no live instance passes, a new one is created and appended, e.g. one live
                // instance rejected by the filter leaves two in the list afterwards.
                result = this.CreateInstance(type);
                if (result != null)
                {
                    listReferences.Add(new WeakReference<T>(result));
                }
            }

            return result;
        }
    }
}
