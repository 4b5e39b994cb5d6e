using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 什么是线的原点？就是绘制原点，比如箭头、注音号、下划点。这种配置没有在 SlideInkCanvas 的时候
    /// 实现，因为那个版本有点 hack，这个版本规范化它，并且可以完全被替换。
    /// </summary>
    public interface ILineSensitive
    {
        bool IsLine();

        bool IsOriginPointOnLine();

        double GetOriginScale();

        /// <summary>
        /// 相对于线的头，它们的开端；因此它表明它们的相对度量。
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        Point GetOriginPoint(double scale);

        /// <summary>
        /// The origin point in slide coordinates, kept beside the relative point from
        /// GetOriginPoint. LineOriginPointScaleOfLength and IsCurrentOriginPointOnLine are settable
        /// state next to the query methods.
        /// </summary>
        Point OriginPointAtSlideCoordinate { get; set; }

        double LineOriginPointScaleOfLength { get; set; }

        bool IsCurrentOriginPointOnLine { get; set; }
    }
}
