/*
 * Base IEqualityComparer<T> that settles same-reference and null cases itself and asks a derived
 * class only about two distinct non-null values. Hashing uses the object's own GetHashCode, with 0
 * for null.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Table.Utils
{
    /// <summary>
    /// 基类
    /// </summary>
    internal abstract class CommonEqualityComparerBase<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// 相等，两个对象均非null时调用，派生类可利用该方法加强对象是否相等的判定
        /// </summary>
        protected abstract bool EqualityComparer(T objectA, T objectB);

        /// <summary>
        /// 是否相等
        /// </summary>
        public bool Equals(T objectA, T objectB)
        {
            // 引用相等，直接为true
            if ((object?)objectA == (object?)objectB)
            {
                return true;
            }

            // 只要有一个为null，则不等
            if (objectA == null || objectB == null)
            {
                return false;
            }

            // Reached only when both values are non-null and not the same reference.
            return this.EqualityComparer(objectA, objectB);
        }

        /// <summary>
        /// 获取hash
        /// </summary>
        public int GetHashCode(T obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // Derived comparers must keep this consistent: values they call equal need equal
            // GetHashCode results, or hash sets and dictionaries will keep them apart.
            return obj.GetHashCode();
        }
    }
}
