/*
 * Create returns its Path list and container rect as a tuple, while the original main path bounds
 * come out as a nullable Rect.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    /// <summary>
    /// 发光效果的路径构造器接口
    /// </summary>
    public interface IPathEffectBuilder
    {
        /// <summary>
        /// 创建发光效果的Path获得一个“列表<Path>”和一个围绕发光效果的边框
        /// </summary>
        (List<Path> paths, Rect containerRect) Create(IEnumerable<Ink> inks, out Rect? originMainPathBounds);


        /// <summary>
        /// Supplies a location offset as a Vector, separate from the Create result.
        /// </summary>
        Vector GetLocationOffset();
    }
}
