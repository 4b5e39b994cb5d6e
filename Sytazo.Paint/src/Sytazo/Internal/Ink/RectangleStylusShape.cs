/*
 * Defines a rectangular ink stylus tip whose sizes and rotation go to the StylusShape base.
 */
using System.Windows.Ink;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 正矩形笔尖
    /// </summary>
    public sealed class RectangleStylusShape : StylusShape
    {
        /// <summary>
        /// Chains to the three-argument constructor with rotation zero.
        /// </summary>
        public RectangleStylusShape(double width, double height)
            : this(width, height, 0)
        {
        }

        public RectangleStylusShape(double width, double height, double rotation)
            : base(StylusTip.Rectangle, width, height, rotation)
        {
        }
    }
}
