/*
 * Tells whether a ShapeType is drawn as a line by looking it up in a fixed set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// <see cref="ShapeType"/>的扩展方法。
    /// </summary>
    public static class ShapeTypeExtensions
    {
        /// <summary>
        /// Lists lines, line arrows, block arrows and free lines; any type not listed, including
        /// new enum values, counts as not a single line.
        /// </summary>
        private static readonly HashSet<ShapeType> ArrowShapeTypes = new HashSet<ShapeType>()
        {
            ShapeType.Line,
            ShapeType.LineArrowEnd,
            ShapeType.LineArrowStartEnd,
            ShapeType.ArrowEnd,
            ShapeType.ArrowStartEnd,
            ShapeType.ArrowSwallow,
            ShapeType.FreeLine,
        };

        /// <summary>
        /// 若形状类型所代表的形状是一根线，则返回 true； 否则返回 false。
        /// </summary>
        /// <param name="type">枚举值本身。</param>
        /// <returns>是否是一根线。</returns>
        public static bool IsSingleLine(this ShapeType type)
        {
            // A HashSet lookup costs constant time per call.
            return ArrowShapeTypes.Contains(type);
        }
    }
}
