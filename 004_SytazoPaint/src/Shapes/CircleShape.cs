/*
 * Draws a closed outline through four key points, with one segment for each neighbouring pair.
 * Each segment is a quarter arc unless its ArcInfo is flagged as changed, in which case the stored
 * polyline is drawn instead. RefreshKeyPoints shifts the key points and the changed polylines by
 * the same offset, so their shared bounding box starts at the origin and the two point sets stay
 * in step.
 */
using System.Collections.Generic;
using Sytazo.Storage.Standard;
using System.Windows.Controls;
using System.Windows;
using System;
using System.Linq;

namespace Sytazo.Paint.Shapes
{
    internal class CircleShape : ShapeBase
    {
        /// <summary>
        /// Entry i describes the segment from key point i to the next one, wrapping from the last
        /// to the first, so this list needs as many entries as KeyPoints.
        /// </summary>
        private readonly List<ArcInfo> _arcInfos = new List<ArcInfo>()
        {
            new ArcInfo(),
            new ArcInfo(),
            new ArcInfo(),
            new ArcInfo()
        };

        public CircleShape()
        {
            // These are the left, top, right and bottom points of a circle with diameter 150.
            KeyPoints = new System.Windows.Media.PointCollection()
            {
                new Point(0, 75),new Point(75, 0), new Point(150, 75), new Point(75, 150)
            };
            Size = new Size(150, 150);
        }

        public override sealed void RedrawGeometry()
        {
            var streamGeometry = new System.Windows.Media.StreamGeometry();
            using (var context = streamGeometry.Open())
            {
                context.BeginFigure(KeyPoints[0], true, true);
                for (int i = 0; i < KeyPoints.Count; i++)
                {
                    var nextIndex = i + 1 >= KeyPoints.Count ? 0 : i + 1;
                    // An unchanged segment is an elliptical arc whose radii are the horizontal and
                    // vertical distances between its ends, drawn clockwise as the small arc; e.g.
                    // (0, 75) to (75, 0) gives radii 75 and 75, a quarter circle.
                    if (!_arcInfos[i].IsChanged)
                    {
                        context.ArcTo(KeyPoints[nextIndex],
                            new Size(Math.Abs(KeyPoints[i].X - KeyPoints[nextIndex].X),
                                Math.Abs(KeyPoints[i].Y - KeyPoints[nextIndex].Y)), 0,
                            false,
                            System.Windows.Media.SweepDirection.Clockwise, true, true);
                    }
                    else
                    {
                        context.PolyLineTo(_arcInfos[i].Points, true, true);
                    }
                }
                context.Close();
            }
            this.BaseGeometry = streamGeometry;
        }

        /// <summary>
        /// 重新计算各个关键点，当移动或形状变化后调用
        /// </summary>
        public override void RefreshKeyPoints()
        {
            var left = double.MaxValue;
            var top = double.MaxValue;
            var right = double.MinValue;
            var bottom = double.MinValue;
            // Only key points and changed polylines are measured; an unchanged quarter arc stays
            // inside the box formed by its two ends, so it adds nothing to the bounds.
            foreach (var point in GetAllPoints())
            {
                if (right < point.X)
                {
                    right = point.X;
                }
                if (left > point.X)
                {
                    left = point.X;
                }
                if (bottom < point.Y)
                {
                    bottom = point.Y;
                }
                if (top > point.Y)
                {
                    top = point.Y;
                }
            }
            // E.g. a box with left 10 and top -5 moves every key point by (-10, +5).
            for (int i = 0; i < (KeyPoints.Count); i++)//计算新关键点
            {
                KeyPoints[i] = new Point(KeyPoints[i].X - left, KeyPoints[i].Y - top);
            }
            SetSize(right - left, bottom - top);
            // Changed polylines get the same offset so they stay joined to the moved key points;
            // the geometry is rebuilt last, from the shifted points.
            ReFreshOwnPoints(left, top);
            SetTextLocationInfo();
            RedrawGeometry();
        }

        /// <summary>
        /// 获取所有关键点列表
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Point> GetAllPoints()
        {
            var points = new List<Point>();
            points.AddRange(KeyPoints);
            foreach (var arcInfo in _arcInfos.Where(arcInfo => arcInfo.IsChanged))
            {
                points.AddRange(arcInfo.Points);
            }
            return points;
        }

        /// <summary>
        /// 刷新特有的点参数
        /// </summary>
        /// <param name="offsetx"></param>
        /// <param name="offsety"></param>
        protected override void ReFreshOwnPoints(double offsetx, double offsety)
        {
            foreach (var arcInfo in _arcInfos.Where(arcInfo => arcInfo.IsChanged))
            {
                arcInfo.Points = arcInfo.Points.Select(point => new Point(point.X - offsetx, point.Y - offsety)).ToList();
            }
        }

        /// <summary>
        /// 当图形大小变化后重构编辑定位参数；
        /// 由于圆形特有的形状系数导致移动编辑区域时出现缝隙，实际取编辑区域值的0.6；
        /// </summary>
        protected override void SetTextLocationInfo()
        {
            TextLocationInfo.Width = 0.6 * Size.Width;
        }
    }
}
