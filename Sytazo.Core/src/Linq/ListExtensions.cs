using System.Collections.Generic;

namespace Sytazo.Linq
{
    /// <summary>
    /// for List Extension
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// 删除从指定索引开始到集合末尾的所有元素
        /// </summary>
        /// <param name="list"></param>
        /// <param name="startIndex">指定开始位置的索引</param>
        public static void RemoveRange<T>(this List<T> list, int startIndex)
        {
            // startIndex must lie between 0 and Count, and equal to Count removes nothing. With 5
            // items and startIndex 2, 3 items are removed.
            list.RemoveRange(startIndex, list.Count - startIndex);
        }
    }
}
