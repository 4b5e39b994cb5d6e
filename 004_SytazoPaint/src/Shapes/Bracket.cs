/*
 * Draws a bracket as one open, unfilled stroke: an arc from the top key point onto the spine, a
 * vertical line down the spine, and an arc into the bottom key point. The corner height is _scaleY
 * times MinValue, capped at half the shape height, and one handle on the spine side adjusts it.
 * Drags, saving, loading and mirroring all work through _scaleY, and each change that affects the
 * drawing ends in RedrawGeometry, which rebuilds BaseGeometry from the current key points and
 * Size.
 */
using Sytazo.Storage.Standard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Shapes
{
    class Bracket : ShapeBase
    {
        /// <summary>
        /// Corner height as a fraction of MinValue; with MinValue 100 the default gives corners 30
        /// high.
        /// </summary>
        double _scaleY = 0.3;

        public Bracket()
        {
            IsClosed = false;

            IsContainText = false;
            //STYLE
            Stroke = ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke;
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2;

            KeyPoints = new PointCollection
            {
                new Point(50, 0),
                new Point(0, 100),
                new Point(50, 200)
            };
        }

        public override void RedrawGeometry()
        {
            Geometry geometryline = DrawAnticlockwise();
            BaseGeometry = geometryline;
        }

        // 迭代以逆时间顺序, 绘制几何图形
        private Geometry DrawAnticlockwise()
        {
            StreamGeometry geometry = new StreamGeometry();
            // The arc width here is the full gap between the end and spine key points (50 for the
            // defaults), not half of it.
            double strokeY = _scaleY * MinValue;
           
            // 定义弧形的宽度和高度
            Size arcSize = new Size(Math.Abs(KeyPoints[0].X - KeyPoints[1].X), strokeY);
            using (StreamGeometryContext c = geometry.Open())
            {
                // 迭代以逆时间顺序, 绘制几何图形
                for (int i = 0; i < 3; i += 3)
                {
                    // The loop body runs once with i = 0, so each i > 0 test picks its second
                    // sweep and only IsMirror changes the direction.
                    c.BeginFigure(KeyPoints[i], false, false);
                    // 绘制弧线及线段
                    // 反射的情况特殊处理
                    if (!IsMirror)
                    {
                        c.ArcTo(
                            new Point(KeyPoints[i + 1].X, strokeY),
                            arcSize,
                            0d, false, i > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
                        // The bottom of the spine comes from Size.Height rather than from the
                        // bottom key point, so the lower arc spans from Height minus the corner
                        // height down to that point.
                        c.LineTo(new Point(KeyPoints[i + 1].X, Size.Height - strokeY), true, true);
                        c.ArcTo(
                            KeyPoints[i + 2], // 弧线的远点(第n+2个关键点)
                            arcSize,
                            0, false, i > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
                    }
                    else
                    {
                        // Same path as the unmirrored branch with both sweeps reversed so the
                        // corners turn the other way.
                        c.ArcTo(
                            new Point(KeyPoints[i + 1].X, strokeY),
                            arcSize,
                            0d, false, i > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
                        c.LineTo(new Point(KeyPoints[i + 1].X, Size.Height - strokeY), true, true);
                        c.ArcTo(
                            KeyPoints[i + 2], // 弧线的远点(第n+2个关键点)
                            arcSize,
                            0, false, i > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
                    }
                }
            }
            return geometry;
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // Caps the corner height at half the shape height so the two corners can at most meet;
            // e.g. height 200, MinValue 100 and _scaleY 1.5 give 150 > 100, so _scaleY becomes
            // 1.0.
            if (_scaleY * MinValue > Size.Height / 2)
            {
                _scaleY = Size.Height / 2 / MinValue;
            }
            double y = _scaleY * MinValue;
            // The handle sits on the spine side at the corner height: x 0 normally, Size.Width
            // when mirrored.
            ControlPoints.Add(0, !IsMirror ? new Point(0, y) : new Point(Size.Width, y));
        }

        /// <summary>
        /// 绘制拖动控制点时的预览图形
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Only the vertical drag counts, clamped to the same 0 to half-height range as
            // ClearAndSetControlPoints.
            double y = point.Y;
            if (y < 0)
            {
                y = 0;
            }
            else if (y > 0.5 * Size.Height)
            {
                y = 0.5 * Size.Height;
            }
            _scaleY = y / MinValue;
            // Unmirrored x comes from the spine key point; with the default points that is 0,
            // matching ClearAndSetControlPoints.
            ControlPoints[index] = new Point(IsMirror ? Size.Width : KeyPoints[1].X, _scaleY * MinValue);

            RedrawGeometry();
            InvalidateVisual();
        }
        /// <summary>
        /// Bracket只有一个控制点,只需要一个AdjustSaveInfo
        /// </summary>
        public override Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // A single adjust with Id "0" holds the fraction, so the corners rescale with MinValue
            // on reload.
            PresetGeometry geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                        new AdjustSaveInfo{ Id = "0",ScaleY = _scaleY }
                }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // Missing geometry or a null adjust list leaves the current _scaleY; only the first
            // adjust is read.
            if (saveInfo.Geometry == null)
            {
                return;
            }
            var geometry = (PresetGeometry)saveInfo.Geometry;
            if (geometry.Adjusts == null)
            {
                return;
            }
            _scaleY = geometry.Adjusts[0].ScaleY;
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();

            RedrawGeometry();
            InvalidateVisual();

            // Rebuilds the handle after mirroring so it moves to the spine's new side.
            ClearAndSetControlPoints();
        }
    }
}
