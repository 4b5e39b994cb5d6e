/*
 * Builds the drawing geometry for an arc figure from a drag's start and end points and reports its
 * bounds. UpdateInnerGeometry refills the geometry it is handed and picks the sweep direction from
 * the drag direction. GetCustomizedBounds widens the base bounds by half the stroke thickness.
 * Transforms are limited to the fixed-ratio set.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Xml.Linq;

using Sytazo.Algorithm.MathLibrary;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 一个椭圆（弧）图形。
    /// </summary>
    [SavableTypeExport("Arc", "ArcFigure")]
    public class ArcFigure : GeometryBasedFigure, IPermittedTransform
    {
        protected override Geometry UpdateInnerGeometry(Geometry innerGeometry, SlidePoint startPoint, SlidePoint endPoint)
        {
            double width = Math.Abs(startPoint.X - endPoint.X);
            double height = Math.Abs(startPoint.Y - endPoint.Y);

            // When the incoming geometry is a StreamGeometry it is refilled in place; null or any
            // other geometry type is replaced by a new one.
            StreamGeometry geometry = innerGeometry as StreamGeometry;
            if (geometry == null)
            {
                geometry = new StreamGeometry();
            }

            // The figure is committed to the geometry when the context is disposed at the end of
            // the using block, so the return has to come after the block.
            using (StreamGeometryContext streamGeometryContext = geometry.Open())
            {
                // The radii equal the full drag width and height, so the small arc from start to
                // end is a quarter of an ellipse centred on a corner of the drag box. The two
                // diagonal pairs use opposite sweeps, and any other direction result falls back to
                // a straight line.
                switch (DirectionCompute.JudgeDirection(startPoint, endPoint))
                {
                    case Direction.DownLeft:
                    case Direction.UpRight:
                        streamGeometryContext.BeginFigure(startPoint, true, false);
                        streamGeometryContext.ArcTo(endPoint, new SlideSize(width, height), 0, false, SweepDirection.Clockwise, true, true);
                        break;
                    case Direction.DownRight:
                    case Direction.UpLeft:
                        streamGeometryContext.BeginFigure(startPoint, true, false);
                        streamGeometryContext.ArcTo(endPoint, new SlideSize(width, height), 0, false, SweepDirection.Counterclockwise, true, true);
                        break;
                    default:
                        streamGeometryContext.BeginFigure(startPoint, true, false);
                        streamGeometryContext.LineTo(endPoint, true, true);
                        break;
                }
            }

            return geometry;
        }

        public override SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            SlideRect bounds = base.GetCustomizedBounds(relativeTo);

            // Half the stroke lies outside the outline on each side. For example, bounds
            // (10,10)-(50,30) with Thickness 4 become (8,8)-(52,32).
            double r = this.Thickness / 2.0;
            return new SlideRect(new SlidePoint(bounds.Location.X - r, bounds.Location.Y - r), new SlidePoint(bounds.BottomRight.X + r, bounds.BottomRight.Y + r));
        }

        #region IPermittedTransform 实现

        /// <summary>
        /// 获取允许的变换类型。
        /// </summary>
        /// <remarks>
        /// 椭圆（弧）暂时不支持自由变换，只支持平移、等比缩放，以及这两者的结合。
        /// </remarks>
        public PermittedTransforms PermittedTransform
        {
            get
            {
                return PermittedTransforms.FixedRatioTransformByDefault;
            }
        }

        #endregion
    }
}
