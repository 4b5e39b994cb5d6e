using System.Collections.Generic;

namespace Sytazo.Linq
{
    /// <summary>
    /// For extension ICollection Method
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// 在集合中添加给定范围的元素。
        /// </summary>
        /// <typeparam name="T">ICollection集合元素类型</typeparam>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> inputList)
        {
            // Items are added one at a time in input order. If an Add throws, the items already
            // added stay in the collection.
            foreach (T item in inputList)
            {
                collection.Add(item);
            }
        }
    }
}
