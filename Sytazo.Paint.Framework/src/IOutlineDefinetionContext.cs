/*
 * Context where an outline definer records a line thickness or gets a geometry that includes a
 * given thickness.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 提供给轮廓定义器设定轮廓信息的上下文。
    /// </summary>
    public interface IOutlineDefinetionContext
    {
        void DefineLineThickness(double thickness);

        Geometry IncludeLineThickness(Geometry baseGeometry, double thickness);
    }
}
