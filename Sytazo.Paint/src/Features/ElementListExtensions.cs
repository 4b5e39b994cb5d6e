/*
 * Order-insensitive equality for element lists: both lists are sorted with a hash-code comparer
 * and then compared item by item.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 用于操作元素集合的扩展方法
    /// </summary>
    public static class ElementListExtensions
    {
        /// <summary>
        /// 将 <see cref="IList{T}"/> 指定的元素集合与集合中等于指定对象的元素进行比较，并返回一个值，该值指示在指定的集合中是否相同。如两个集合为null，同样返回true
        /// </summary>
        public static bool SequenceEqualIgnoreOrder(this IList<Element> elements, IList<Element> otherElements)
        {
            if (elements == null && otherElements == null)
                return true;

            // A null list compared with a non-null one compares null with a count, so it returns
            // false. Example: null against an empty list gives false. Past this check both lists
            // are non-null and the same length.
            if (elements?.Count != otherElements?.Count)
                return false;

            // Sorting puts equal elements in the same position in both lists. Example: [a, b] and
            // [b, a] sort into one order, and SequenceEqual returns true.
            return elements.OrderBy(x => x, elementComparer).SequenceEqual(otherElements.OrderBy(x => x, elementComparer));
        }

        private static readonly ElementComparer elementComparer = new ElementComparer();

        private class ElementComparer : IComparer<Element>
        {
            public int Compare(Element x, Element y)
            {
                // Two nulls compare as equal.
                if (x == null && y == null)
                    return 0;
                if (x == null || y == null)
                    return -1;

                //这里既然是为了判断是否相同，可以随便比较一个HashCode
                return x.GetHashCode().CompareTo(y.GetHashCode());
            }
        }
    }
}
