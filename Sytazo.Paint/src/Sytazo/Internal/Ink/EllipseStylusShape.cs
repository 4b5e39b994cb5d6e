/*
 * Defines an elliptical ink stylus tip, handing width, height and rotation (default zero) to the
 * StylusShape base.
 */
using System.Windows.Ink;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 正椭圆笔尖
    /// </summary>
    public sealed class EllipseStylusShape : StylusShape
    {
        public EllipseStylusShape(double width, double height, double rotation = 0)
            : base(StylusTip.Ellipse, width, height, rotation)
        {
        }
    }
}
