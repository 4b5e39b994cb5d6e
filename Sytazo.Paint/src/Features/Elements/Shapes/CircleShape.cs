/*
 * Draws an ellipse through four key points (left, top, right and bottom) as clockwise arcs, except
 * that a segment flagged in its ArcInfo is drawn as a polyline through that entry's points.
 * RefreshKeyPoints moves every point so the bounding box starts at the origin, sizes the shape to
 * that box and redraws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class CircleShape : ShapeBase
    {
        /// <summary>
        /// Entry i describes the segment from KeyPoints[i] to the next key point.
        /// </summary>
        private readonly List<ArcInfo> arcInfos = new()
        {
            new ArcInfo(),
            new ArcInfo(),
            new ArcInfo(),
            new ArcInfo()
        };

        public CircleShape()
        {
            KeyPoints = new PointCollection
            {
                new Point(0, 75),
                new Point(75, 0),
                new Point(150, 75),
                new Point(75, 150)
            };
            Size = new Size(150, 150);
        }
        
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            var result = new TextEditorLocationInfoSetResult();
            result.Width = 0.6 * size.Width;
            return result;
        }

        public sealed override void RedrawGeometry()
        {
            var ellipseSize = GetEllipseSize();
            var geometry = new StreamGeometry();
            using (var geometryCxt = geometry.Open())
            {
                geometryCxt.BeginFigure(KeyPoints[0], true, true);
                for (var i = 0; i < KeyPoints.Count; i++)
                {
                    // The last segment wraps from KeyPoints[3] back to KeyPoints[0].
                    var nextIndex = i + 1 >= KeyPoints.Count ? 0 : i + 1;
                    // Radii come from GetEllipseSize; going left, top, right, bottom with y
                    // pointing down, clockwise small arcs trace the ellipse's outside.
                    if (!arcInfos[i].IsChanged)
                    {
                        // 绘制椭圆弧线
                        geometryCxt.ArcTo(
                            KeyPoints[nextIndex],
                            ellipseSize,
                            0,
                            false,
                            SweepDirection.Clockwise,
                            true,
                            IsSmoothJoin
                        );
                    }
                    else
                    {
                        // 绘制特殊路径
                        geometryCxt.PolyLineTo(arcInfos[i].Points, true, IsSmoothJoin);
                    }
                }

                geometryCxt.Close();
            }

            BaseGeometry = geometry;
        }

        /// <summary>
        /// 根据关键点计算椭圆尺寸（长半轴、短半轴）
        /// </summary>
        private Size GetEllipseSize()
        {
            // 1.计算横向的直径
            var walkX = KeyPoints[2] - KeyPoints[0];
            // 2.计算纵向的直径
            var walkY = KeyPoints[3] - KeyPoints[1];

            // Example: the default points give left-to-right and top-to-bottom distances of 150,
            // so the radii are 75 by 75.
            return new Size(walkX.Length / 2, walkY.Length / 2);
        }

        public override void RefreshKeyPoints()
        {
            // Starting each minimum at MaxValue and each maximum at MinValue lets the first point
            // set all four.
            var minX = double.MaxValue;
            var minY = double.MaxValue;
            var maxX = double.MinValue;
            var maxY = double.MinValue;

            // 求出图形的实际高度和宽度
            foreach (var point in GetAllPoints())
            {
                if (maxX < point.X)
                {
                    maxX = point.X;
                }

                if (minX > point.X)
                {
                    minX = point.X;
                }

                if (maxY < point.Y)
                {
                    maxY = point.Y;
                }

                if (minY > point.Y)
                {
                    minY = point.Y;
                }
            }

            // Example: key points (10, 85), (85, 10), (160, 85), (85, 160) have minimum (10, 10),
            // become the defaults and give a 150 by 150 size.
            for (var i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] = new Point(KeyPoints[i].X - minX, KeyPoints[i].Y - minY);
            }

            SetSize(maxX - minX, maxY - minY);

            // 修改自己绘制的路径信息
            RefreshOwnPoints(minX, minY);

            // Text placement and geometry are rebuilt only after the size and all points are
            // final.
            SetTextLocationInfo();
            RedrawGeometry();
        }

        /// <summary>
        /// 获取当前图形的所有关键点信息
        /// </summary>
        private IEnumerable<Point> GetAllPoints()
        {
            var allPoints = new List<Point>();
            allPoints.AddRange(KeyPoints);
            // 遍历正圆的差异部分，添加各差异部分的控制点
            foreach (var arcInfo in arcInfos.Where(arcInfo => arcInfo.IsChanged))
            {
                allPoints.AddRange(arcInfo.Points);
            }

            return allPoints;
        }

        /// <summary>
        /// 更新自己绘制的路径信息（为了复用矫正位置的代码，与矩形不相同）
        /// </summary>
        protected override void RefreshOwnPoints(double offsetx, double offsety)
        {
            // Only flagged entries are shifted, the same set GetAllPoints measured; each receives
            // a new shifted list.
            foreach (var arcInfo in arcInfos.Where(arcInfo => arcInfo.IsChanged))
            {
                arcInfo.Points = arcInfo.Points.Select(point => new Point(
                    point.X - offsetx,
                    point.Y - offsety
                )).ToList();
            }
        }

        /// <summary>
        /// 非规则绘制路径集合的信息
        /// </summary>
        private class ArcInfo
        {
            public bool IsChanged { get; set; } = false;
            public List<Point> Points { get; set; } = new();
        }
    }
}
