/*
 * Draws a curly brace as one open, unfilled stroke through three key points, with the depth of its
 * curls set by a single draggable handle. RedrawGeometry turns the fraction _scaleY into an arc
 * height and passes it to CreateBraceGeometry, which builds the path that becomes BaseGeometry.
 * The handle methods clamp and update _scaleY and then redraw, and the save methods store and
 * restore that same fraction. IsMirror reverses every arc's sweep, so a mirrored brace curls the
 * other way.
 */
using Sytazo.Storage.Standard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Shapes
{
    class Brace : ShapeBase
    {
        /// <summary>
        /// Arc height as a fraction of MinValue, not in pixels; with MinValue 100 the default gives
        /// arcs 20 high.
        /// </summary>
        double _scaleY = 0.2;

        public Brace()
        {
            IsClosed = false;
            IsContainText = false;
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
            double strokeY = _scaleY * MinValue;

            // Half the horizontal gap between the end and middle key points; for the defaults (x
            // 50 and 0) this is 25, which is the x of both straight runs.
            double width = Math.Abs(0.5 * (KeyPoints[0].X - KeyPoints[1].X));
            Size arcSize = new Size(width, strokeY);

            Geometry geometry = CreateBraceGeometry(0, width, strokeY, arcSize);

            BaseGeometry = geometry;
        }

        /// <summary>
        /// 创建花括号几何图形
        /// </summary>
        private Geometry CreateBraceGeometry(int index, double width, double height, Size arcSize)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext c = geometry.Open())
            {
                // Path order: top end, arc into the upper run, arc into the middle tip, arc back
                // out, lower run, arc into the bottom end; the figure is neither filled nor
                // closed.
                c.BeginFigure(KeyPoints[index], false, false);

                // RedrawGeometry passes index 0, so refX is just width; only a nonzero index would
                // offset it from that key point's x.
                var refX = index > 0 ? KeyPoints[index].X + width : width;

                c.ArcTo(
                    new Point(refX, height),
                    arcSize,
                    0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);

                //花括号中间线段
                c.LineTo(new Point(refX, KeyPoints[index + 1].Y - height), true, true);
                // The two arcs around the middle key point sweep opposite to the end arcs, which
                // forms the pointed tip; each straight run stops one arc height short of that
                // point so the arcs fit.
                c.ArcTo(
                    KeyPoints[index + 1],
                    arcSize,
                    0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
                c.ArcTo(
                    new Point(refX, KeyPoints[index + 1].Y + height),
                    arcSize,
                    0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
                c.LineTo(new Point(refX, KeyPoints[index + 2].Y - height), true, true);
                c.ArcTo(
                    KeyPoints[index + 2],
                    arcSize,
                    0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
            }
            return geometry;
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // Caps the arc height at a quarter of the shape height, e.g. height 200, MinValue 100
            // and _scaleY 0.6 give 60 > 50, so _scaleY becomes 0.5; with the default points the
            // middle key sits at half height, so the straight runs keep a non-negative length.
            if (_scaleY * MinValue > Size.Height / 4)
            {
                _scaleY = Size.Height / 4 / MinValue;
            }
            // The handle sits where the top arc ends, on the same x as the straight runs.
            ControlPoints.Add(0, new Point(Math.Abs(KeyPoints[0].X - KeyPoints[1].X) / 2, _scaleY * MinValue));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Only the vertical drag is used, clamped to the same 0 to Height/4 range as
            // ClearAndSetControlPoints so the stored fraction stays within it.
            double y = point.Y;
            if (y < 0)
            {
                y = 0;
            }
            if (y > Size.Height / 4)
            {
                y = Size.Height / 4;
            }
            _scaleY = y / MinValue;
            ControlPoints[index] = new Point(Math.Abs(KeyPoints[0].X - KeyPoints[1].X) / 2, y);
            RedrawGeometry();
            InvalidateVisual();
        }

        protected override void SetTextLocationInfo()
        {
            // Only the text width is set here, to 5/7 of the shape width.
            TextLocationInfo.Width = 5d / 7 * Size.Width;
        }

        /// <summary>
        /// Brace只有一个控制点,只需要一个AdjustSaveInfo
        /// </summary>
        public override Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // The fraction, not a pixel height, is stored under adjust Id "0", so RedrawGeometry
            // rescales it by MinValue on reload.
            PresetGeometry geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                    new AdjustSaveInfo{Id = "0",ScaleY = _scaleY }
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
            // Flips the mirror flag, mirrors the key points, then rebuilds the path so the sweeps
            // match the new side.
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            RedrawGeometry();
            InvalidateVisual();
        }
    }
}
