/*
 * Turns document change events into GeometryPool edits that keep its entries aligned with
 * character offsets; the geometry itself is built on the next update.
 */
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 字符几何信息缓存的扩展方法的静态类。
    /// </summary>
    internal static class GeometryPoolExtensions
    {
        /// <summary>
        /// 根据字符变化事件的参数<see cref="CharChangeEventArgs"/>进行字符缓存的重新构造（更新）操作
        /// </summary>
        /// <param name="geometryPool"></param>
        /// <param name="args"></param>
        public static void DirtyGeometriesFromCharChanged(this GeometryPool geometryPool, CharChangeEventArgs args)
        {
            // Removal comes before insertion at the same offset. Example: Offset 3, RemoveLength 2
            // and InsertLength 4 drop entries 3 and 4, put dirty placeholders at 3 to 6, and move
            // later entries up by two.
            geometryPool.RemoveRangeCharGeometriesInfo(args.Offset, args.RemoveLength);
            if (args.InsertLength > 0)
            {
                var charGeometriesInfos = geometryPool.CreateCharGeometriesInfos(args.InsertLength);
                geometryPool.InsertRangeCharGeometriesInfos(args.Offset, charGeometriesInfos);
            }
        }

        /// <summary>
        /// 根据字符属性改变事件的参数<see cref="StyleChangeEventArgs"/>进行字符缓存的重新构造（更新）操作
        /// </summary>
        /// <param name="geometryPool"></param>
        /// <param name="args"></param>
        public static void DirtyGeometriesFromStyleChanged(this GeometryPool geometryPool, StyleChangeEventArgs args)
        {
            // A style change keeps the character count, so flags alone make the next update
            // regenerate just this segment.
            geometryPool.SetDirty(args.ChangedSegment.FrontOffset, args.ChangedSegment.Length);
        }
    }
}
