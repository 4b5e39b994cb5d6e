/*
 * Equality comparer that, for two non-null values that are not the same reference, uses the type's
 * own IEquatable<T>.Equals.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Table.Utils
{
    /// <summary>
    /// 比较器
    /// </summary>
	internal class CommonEqualityComparer<T> : CommonEqualityComparerBase<T> where T : IEquatable<T>
	{
        /// <inheritdoc />
        protected override bool EqualityComparer(T objectA, T objectB)
        {
            return objectA.Equals(objectB);
        }
    }
}
