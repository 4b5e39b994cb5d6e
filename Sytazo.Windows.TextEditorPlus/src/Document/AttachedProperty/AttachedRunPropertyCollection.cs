/*
 * An ordered list of attached run properties that compares by value. GetOrCreateProperty returns
 * the first entry of a type, or appends a new one, and Clone copies the list deeply through each
 * entry's Clone. Equality compares entries one by one in order, and the hash combines entry hashes
 * in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Sytazo.Windows.TextEditorPlus.Document.AttachedProperty
{
    /// <summary>
    /// 场景记录的属性集
    /// 只包含额外记录规则内的运行属性
    /// </summary>
    internal class AttachedRunPropertyCollection : List<IAttachedRunProperty>, IEquatable<AttachedRunPropertyCollection>
    {
        /// <summary>
        /// 记录运行属性内容
        /// </summary>
        public AttachedRunPropertyCollection()
        {
        }

        /// <summary>
        /// 记录运行属性内容
        /// </summary>
        /// <param name="capacity">容量</param>
        private AttachedRunPropertyCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="attachedRunPropertyList">属性集</param>
        public void Reset(List<IAttachedRunProperty> attachedRunPropertyList)
        {
            // Keeps the current capacity when it is already larger, so repeated resets reuse the
            // buffer.
            Clear();
            Capacity = Math.Max(attachedRunPropertyList.Count, Capacity);
            AddRange(attachedRunPropertyList);
        }

        /// <summary>
        /// 复制一份属性集，其中每个属性也被复制
        /// </summary>
        public AttachedRunPropertyCollection Clone()
        {
            // Sized to the current count, and each entry is copied through its own Clone rather
            // than shared.
            var collection = new AttachedRunPropertyCollection(Count);
            foreach (var property in this)
            {
                collection.Add(property.Clone());
            }

            return collection;
        }

        /// <summary>
        /// 返回指定类型的属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        [Sytazo.Diagnostics.Annotations.CanBeNull]
        public T GetProperty<T>() where T : IAttachedRunProperty =>
            (T)this.FirstOrDefault(_ => _ is T);

        /// <summary>
        /// 返回指定类型的属性
        /// 如果不存在，则创建一个
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        public T GetOrCreateProperty<T>() where T : IAttachedRunProperty, new()
        {
            // The first match by type wins, including subclasses of T. If none exists, a new
            // default T is appended and returned, so the next call finds it.
            IAttachedRunProperty prop = this.FirstOrDefault(_ => _ is T);
            if (prop == null)
            {
                prop = new T();
                Add(prop);
            }
            return (T)prop;
        }

        public bool Equals(AttachedRunPropertyCollection other)
        {
            if (other == null)
            {
                return false;
            }

            // List does not overload ==, so this is a reference check that short-circuits
            // comparing a collection with itself.
            if (this == other)
            {
                return true;
            }

            if (Count == 0 && other.Count == 0)
            {
                return true;
            }

            if (Count != other.Count)
            {
                return false;
            }

            // Order matters: [A, B] and [B, A] are unequal even with the same entries.
            for (var i = 0; i < Count; i++)
            {
                if (this[i].Equals(other[i]) == false)
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a derived collection never equals a plain
            // one through this overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AttachedRunPropertyCollection)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                foreach (var property in this)
                {
                    // Example: a single entry hashing to 5 gives 17 * 31 + 5 = 532; null entries
                    // add 0. Overflow wraps because of unchecked, and the hash changes whenever
                    // entries change.
                    hash = hash * 31 + (property?.GetHashCode() ?? 0);
                }

                return hash;
            }
        }
    }
}
