/*
 * Draws a sun: a central ellipse plus eight triangular rays, each joining one point on the outer
 * boundary to two points on a smaller inner ring. Key point 1 is the center. _scaleX, a fraction
 * of the width and height, sets the ellipse radii, and _scaleX plus INDICATOR_GAP sets the radius
 * of the ray bases. Dragging the single handle on the ellipse's left edge recomputes _scaleX from
 * the drag X, then rebuilds the handle and the geometry. Save and load carry _scaleX as adjust
 * "0"; loading only sets the field, and the shape shows it on the next RedrawGeometry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 太阳形状
    /// 基于2022版PPT编写
    /// 2023版绘制方法和之前相比变化较大 改成遍历中线点计算得到
    /// </summary>
    internal class SunShape : ShapeBase
    {
        /// <summary>
        /// 能绘制的最小内圈和外圈的半径差
        /// </summary>
        private const double MIN_GAP = 0.06;

        /// <summary>
        /// 能绘制的最大内圈和外圈的半径差
        /// </summary>
        private const double MAX_GAP = 29 / 75.0;

        /// <summary>
        /// 信号接收者和默认指示把手的最大差距
        /// </summary>
        private const double INDICATOR_GAP = 4 / 75.0;

        /// <summary>
        /// 相对内圈的距离 比例
        /// </summary>
        private double _scaleX = 0.3;

        /// <summary>
        /// 构造
        /// 调节点0 外圈的3个点坐标 以及第二个调节点坐标
        /// </summary>
        public SunShape()
        {
            // Key point 1 is the center that both the outer and the inner points are measured
            // from; in the default 150 by 150 box it is (75,75).
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(75, 75), // 第二个调整点得动态计算
                new Point(150, 150)
            };
        }


        public override void RedrawGeometry()
        {
            // The group holds eight ray triangles followed by the center ellipse.
            GeometryGroup geometryGroup = new GeometryGroup();
            List<Point> outerPoints = GetOuterPoints();
            List<Point> innerPoints = GetInnerPoints();

            // 中心
            var centerGeometry = new EllipseGeometry(KeyPoints[1], _scaleX * Size.Width, _scaleX * Size.Height);

            // 光芒 每个外圈点和两个相邻内圈点组成一个三角形
            for (int outerIndex = 0, innerIndex = 0;
                 outerIndex < outerPoints.Count && innerIndex < innerPoints.Count;
                 outerIndex++, innerIndex += 2)
            {
                // Ray k joins outer point k to inner points 2k and 2k+1. There are 8 outer and 16
                // inner points, so both loop bounds end together after 8 rays.
                StreamGeometry geometry = GetTriangleGeometry(outerPoints[outerIndex], innerPoints[innerIndex],
                    innerPoints[innerIndex + 1], IsSmoothJoin);
                geometryGroup.Children.Add(geometry);
            }

            // The ellipse has radii _scaleX times the size, while the ray bases sit on the larger
            // ring of _scaleX plus INDICATOR_GAP, so the rays start just outside the ellipse.
            geometryGroup.Children.Add(centerGeometry);


            // InvalidateVisual is called after the new geometry is assigned so that the element
            // renders it.
            BaseGeometry = geometryGroup;
            InvalidateVisual();
        }

        /// <summary>
        /// 清空和设置控制点
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            // The handle sits on the ellipse's left edge, at the center X minus the horizontal
            // radius. At width 150 with _scaleX 0.3, that is (75 - 45, 75) = (30,75).
            ControlPoints.Clear();
            // 内圈调整点
            ControlPoints.Add(1, new Point(KeyPoints[1].X - Size.Width * _scaleX, KeyPoints[1].Y));
        }

        /// <summary>
        /// 绘制预览几何 包括几何形状和控制点
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            // The inverse of the handle position: a drag to x 30 at width 150 with the center at
            // 75 gives (75-30)/150 = 0.3. A drag right of the center gives a negative value. Index
            // is not read, because there is only one handle.
            double scaleX1 = (KeyPoints[1].X - point.X) / Size.Width;
            // The helper receives MIN_GAP (0.06) and MAX_GAP (29/75, about 0.387) as its limits.
            _scaleX = ShapeElementHelper.GetValueBetweenMinAndMax(scaleX1, MIN_GAP, MAX_GAP);
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        /// <summary>
        /// 由顶点和两个底点得到三角形几何
        /// </summary>
        /// <param name="top"></param>
        /// <param name="bottomLeft"></param>
        /// <param name="bottomRight"></param>
        /// <param name="isSmoothJoin"></param>
        /// <returns></returns>
        private static StreamGeometry GetTriangleGeometry(Point top, Point bottomLeft, Point bottomRight, bool isSmoothJoin)
        {
            // Each triangle is its own closed, filled figure. The edge from the last point back to
            // top is added by the closed flag, and the two drawn edges take isSmoothJoin.
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(top, true, true);
                context.LineTo(bottomLeft, true, isSmoothJoin);
                context.LineTo(bottomRight, true, isSmoothJoin);
            }

            return geometry;
        }


        /// <summary>
        /// 得到外圈的点
        /// </summary>
        /// <returns></returns>
        private List<Point> GetOuterPoints()
        {
            // 计算出八条光圈的点 一般来说 圆外正方形
            Point rectPoints = new Point(KeyPoints[1].X,KeyPoints[1].Y);
            // The center's coordinates serve as the half-axes of an ellipse filling the box.
            double maxValue = rectPoints.X > rectPoints.Y ? rectPoints.X : rectPoints.Y;
            double minValue = rectPoints.X < rectPoints.Y ? rectPoints.X : rectPoints.Y;
            // Both branches give the same point, ((1+√2/2)·cx, (1−√2/2)·cy): the 45° point up and
            // to the right of the center. With center (75,75) this is about (128.0, 22.0).
            Point bottomRightArcPoint =
                rectPoints.X >= rectPoints.Y
                    ? new Point(maxValue * Math.Cos(Math.PI / 4) + maxValue, -minValue * Math.Sin(Math.PI / 4) + minValue)
                    : new Point(minValue * Math.Sin(3 * Math.PI / 4) + minValue, maxValue * Math.Cos(3 * Math.PI / 4) + maxValue);
            
            // The eight tips run clockwise on screen from the top middle: up-right, right,
            // down-right, bottom, down-left, left, up-left. The mirrored ones reflect across Size,
            // which matches the center-based diagonal when key point 1 is the box middle.
            List<Point> outPoints = new List<Point>
            {
                new Point(KeyPoints[1].X,0),
                bottomRightArcPoint,
                new Point(Size.Width, KeyPoints[1].Y),
                new Point(bottomRightArcPoint.X, Size.Height - bottomRightArcPoint.Y),
                new Point(KeyPoints[1].X, Size.Height),
                new Point(Size.Width - bottomRightArcPoint.X, Size.Height - bottomRightArcPoint.Y),
                new Point(0, KeyPoints[1].Y),
                new Point(Size.Width - bottomRightArcPoint.X, bottomRightArcPoint.Y),
            };
            return outPoints;
        }

        /// <summary>
        /// 得到内圈的点
        /// </summary>
        /// <returns></returns>
        private List<Point> GetInnerPoints()
        {
            List<Point> points = new List<Point>();
            // This is the ray-base radius along each axis. With a 150 box, _scaleX 0.3 and
            // INDICATOR_GAP 4/75, it is about 53.
            Point arcPoint = new Point(
                (_scaleX + INDICATOR_GAP) * Size.Width, 
                (_scaleX + INDICATOR_GAP) * Size.Height);
            double maxValue = arcPoint.X > arcPoint.Y ? arcPoint.X : arcPoint.Y;
            double minValue = arcPoint.X < arcPoint.Y ? arcPoint.X : arcPoint.Y;
            // Both branches produce the same point for each angle, with the x radius from the
            // width and y from the height, measured from the center. The angles in order are 105°,
            // 75°, 60°, 30°, 15° and −15°. For example, 105° at radius 53 around (75,75) gives
            // about (61.3, 23.8).
            if (arcPoint.X >= arcPoint.Y)
            {
                points.Add(new Point(maxValue * Math.Cos(7 * Math.PI / 12) + KeyPoints[1].X, -minValue * Math.Sin(7 * Math.PI / 12) + KeyPoints[1].Y));
                points.Add(new Point(maxValue * Math.Cos(5 * Math.PI / 12) + KeyPoints[1].X, -minValue * Math.Sin(5 * Math.PI / 12) + KeyPoints[1].Y));
                points.Add(new Point(maxValue * Math.Cos(Math.PI / 3) + KeyPoints[1].X, -minValue * Math.Sin(Math.PI / 3) + KeyPoints[1].Y));
                points.Add(new Point(maxValue * Math.Cos(Math.PI / 6) + KeyPoints[1].X, -minValue * Math.Sin(Math.PI / 6) + KeyPoints[1].Y));
                points.Add(new Point(maxValue * Math.Cos(Math.PI / 12) + KeyPoints[1].X, -minValue * Math.Sin(Math.PI / 12) + KeyPoints[1].Y));
                points.Add(new Point(maxValue * Math.Cos(-Math.PI / 12) + KeyPoints[1].X, -minValue * Math.Sin(-Math.PI / 12) + KeyPoints[1].Y));
            }
            else
            {
                points.Add(new Point(minValue * Math.Sin(13 * Math.PI / 12) + KeyPoints[1].X, maxValue * Math.Cos(13 * Math.PI / 12) + KeyPoints[1].Y));
                points.Add(new Point(minValue * Math.Sin(11 * Math.PI / 12) + KeyPoints[1].X, maxValue * Math.Cos(11 * Math.PI / 12) + KeyPoints[1].Y));
                points.Add(new Point(minValue * Math.Sin(5 * Math.PI / 6) + KeyPoints[1].X, maxValue * Math.Cos(5 * Math.PI / 6) + KeyPoints[1].Y));
                points.Add(new Point(minValue * Math.Sin(2 * Math.PI / 3) + KeyPoints[1].X, maxValue * Math.Cos(2 * Math.PI / 3) + KeyPoints[1].Y));
                points.Add(new Point(minValue * Math.Sin(7 * Math.PI / 12) + KeyPoints[1].X, maxValue * Math.Cos(7 * Math.PI / 12) + KeyPoints[1].Y));
                points.Add(new Point(minValue * Math.Sin(5 * Math.PI / 12) + KeyPoints[1].X, maxValue * Math.Cos(5 * Math.PI / 12) + KeyPoints[1].Y));
            }
            
            
            // Indices 0-5 are the six computed base points. The ten mirrored copies after them
            // fill indices 6-15, so that each ray's pair of bases sits at 2k and 2k+1.
            List<Point> innerPoints = new List<Point>();
            foreach (var point in points)
            {
                innerPoints.Add(point);
            }
            // 右下 反转复制
            innerPoints.Add(new Point(points[3].X, Size.Height - points[3].Y));
            // Reflecting across the horizontal middle gives −30°, −60°, −75° and −105°: the bases
            // of the down-right and bottom rays.
            innerPoints.Add(new Point(points[2].X, Size.Height - points[2].Y));
            innerPoints.Add(new Point(points[1].X, Size.Height - points[1].Y));
            innerPoints.Add(new Point(points[0].X, Size.Height - points[0].Y));
            // 左下 横向翻转
            innerPoints.Add(new Point(Size.Width - points[3].X, Size.Height - points[3].Y));
            // Reflecting both ways gives 210° and 240° for the down-left ray. The next pairs give
            // 195° and 165° for the left ray, then 150° and 120° for the up-left ray.
            innerPoints.Add(new Point(Size.Width - points[2].X, Size.Height - points[2].Y));
            // 右上
            innerPoints.Add(new Point(Size.Width - points[5].X, points[5].Y));
            innerPoints.Add(new Point(Size.Width - points[4].X, points[4].Y));
            // 左上
            innerPoints.Add(new Point(Size.Width - points[3].X, points[3].Y));
            innerPoints.Add(new Point(Size.Width - points[2].X, points[2].Y));
            
            return innerPoints;
        }
        
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // Only _scaleX is stored, as adjust "0", so the ray and center sizes are restored as
            // fractions of whatever size the shape has when loaded.
            PresetGeometry saveInfo = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>(1)
                {
                    new AdjustSaveInfo { Id = "0", ScaleX = _scaleX}
                }
            };
            return saveInfo;
        }
        
        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var preInfo = saveInfo.Geometry as PresetGeometry;
            var adjusts = preInfo?.Adjusts;
            // Geometry that is missing or not a PresetGeometry yields null adjusts, and an empty
            // list skips the assignment. In both cases _scaleX keeps its current value.
            if (adjusts == null)
            {
                return;
            }

            if (adjusts.Count > 0)
            {
                _scaleX = adjusts[0].ScaleX;
            }
        }
    }
}
