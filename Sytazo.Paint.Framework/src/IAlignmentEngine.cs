using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Prepare supplies the anchors, Align computes the snapped position, Draw or DrawAlignResult
    /// shows the guides, and Clear resets the engine.
    /// </summary>
    public interface IAlignmentEngine
    {
        /// <summary>
        /// 允许清空。
        /// </summary>
        void Clear();

        /// <summary>
        /// Combines the given elements into one rectangle that can be passed to Align or Draw.
        /// </summary>
        Rect GetAlignmentBounds(IEnumerable<Element> elements);

        /// <summary>
        /// 准备数据（锚点）。
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="staticElements"></param>
        /// <param name="operatingElements"></param>
        void Prepare(Slide slide, IEnumerable<Element> staticElements, IEnumerable<Element> operatingElements);

        /// <summary>
        /// 开始一个对齐计算。
        /// </summary>
        /// <param name="bounds">目标位置</param>
        /// <returns>对齐的目标位置（相对当前操作）。</returns>
        AlignResult Align(Rect bounds);

        /// <summary>
        /// 对齐多个操作范围。
        /// </summary>
        /// <param name="boundsArray"></param>
        /// <returns></returns>
        AlignResult Align(params Rect[] boundsArray);

        /// <summary>
        /// 根据操作范围和操作位置来对齐。
        /// 多办用于整个集体的中心设置。
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        AlignResult Align(Rect bounds, Point point);

        /// <summary>
        /// The Draw overloads take the same argument shapes as the matching Align overloads.
        /// </summary>
        void Draw(Rect bounds);

        void Draw(params Rect[] boundsArray);

        /// <summary>
        /// mergeBoundsEdgeOverPoint is optional and false by default.
        /// </summary>
        void Draw(Rect bounds, Point point, bool mergeBoundsEdgeOverPoint = false);

        /// <summary>
        /// 根据给定的对齐结果，绘制辅助元素。
        /// </summary>
        /// <param name="result"></param>
        void DrawAlignResult(AlignResult result);
    }
}
