/*
 * Draws a smiley face from three sub-geometries combined into BaseGeometry: a circular face, two
 * mirrored elliptical eyes and an open arc for the mouth. KeyPoints hold the face centre, which
 * also serves as its radii, the left eye centre and the mouth's left end. The right-hand features
 * are mirrored across the width, and Size is twice the face centre. One control point at the
 * middle of the mouth lets the user drag the curve between smile and frown. _mouthHeightRate and
 * the mouth's y position are the state that the drag changes and that the save info round-trips.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = Sytazo.Storage.Standard.Geometry;
using Brush = System.Windows.Media.Brush;
using DashStyle = System.Windows.Media.DashStyle;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    ///  笑脸形状
    /// </summary>
    internal class SmilingFaceShape : ShapeBase
    {
        /// <summary>
        ///  眼皮的宽度和控制坐标的宽度比
        /// </summary>
        private const double EYE_WIDTH_RATE = 0.06818181818181818;

        /// <summary>
        ///  眼皮的高度和控制坐标的宽度比
        /// </summary>
        private const double EYE_HEIGHT_RATE = 0.09090909090909091;

        /// <summary>
        ///  控制时的默认开口度
        /// </summary>
        private double _mouthHeightRate = 0.19318181818181818;

        private EllipseGeometry _faceGeometry;

        private readonly Pen _mouthPen;
        private PathGeometry _eyeGeometry;

        private StreamGeometry _mouthGeometry;

        /// <summary>
        ///  嘴巴是否是顺时针的
        /// </summary>
        private bool IsClockWise => ControlPoints[0].Y < KeyPoints[2].Y;

        public SmilingFaceShape()
        {
            // Starts with the shared dash array and round caps; RefreshMouthPen rewrites dash,
            // thickness and brush before each render.
            _mouthPen = new Pen(Brushes.White, 4)
            {
                DashStyle = new DashStyle(DashArray, 1),
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            // Default layout: centre (75,75) gives a 150×150 face; the mouth runs from (34, 88.5)
            // to the mirrored (116, 88.5).
            KeyPoints = new PointCollection { new Point(75, 75), new Point(37.5, 54.5), new Point(34, 88.5) };
        }

        public override void RefreshKeyPoints()
        {
            // SetSize ignores its arguments, hence NaN; Size is updated first because the control
            // point, eyes and mouth all scale with it.
            SetSize(double.NaN, double.NaN);
            SetTextLocationInfo();
            // Control points are rebuilt before the redraw because the mouth's sweep direction
            // reads ControlPoints[0].
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
        protected override void ClearAndSetControlPoints()
        {
            // With height 150 and the default rate, the point is (75, 88.5 + 28.98) ≈ (75,
            // 117.48), below the mouth, so the arc sweeps clockwise into a smile.
            ControlPoints.Clear();
            // 绘制的控制点就是嘴巴中间的点
            ControlPoints.Add(0, new Point(Size.Width / 2, KeyPoints[2].Y + _mouthHeightRate * Size.Height));
        }

        public override void RedrawGeometry()
        {
            // The centre coordinates double as radii, so the face always touches the left and top
            // edges at zero.
            _faceGeometry = new EllipseGeometry(KeyPoints[0], KeyPoints[0].X, KeyPoints[0].Y);
            _eyeGeometry = GetEyeGeometry();
            _mouthGeometry = GetMouthGeometry();
            // 构建笑脸子几何图形的组合几何图形
            BaseGeometry = ShapeElementHelper.GetCombinedGeometry(new List<System.Windows.Media.Geometry>()
                { _faceGeometry, _eyeGeometry, _mouthGeometry });
            InvalidateVisual();
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // 保证是纵坐标下移后的区域范围
            var y = ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, Size.Height * 0.59,
                Size.Height * 0.7831818181818182);

            // After y is clamped to the 59%–78% band of the height, the mouth line moves by the
            // drag distance in the opposite direction.
            KeyPoints[2] = new Point(KeyPoints[2].X, KeyPoints[2].Y + ControlPoints[index].Y - y);
            // From the defaults (mouth 88.5, control ≈117.48), dragging to 100 moves the mouth to
            // ≈105.98 and gives a rate of (100 − 105.98)/150 ≈ −0.04; the control point is now
            // above the mouth, so the arc sweeps counter-clockwise into a frown.
            _mouthHeightRate = (y - KeyPoints[2].Y) / Size.Height;
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        public override string GetShapePath()
        {
            // The mouth is an open stroked arc, so it is widened with the mouth pen to become a
            // fillable outline; face and eyes use their plain outlines.
            return _faceGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                   _eyeGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                   _mouthGeometry.GetWidenedPathGeometry(_mouthPen).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///  刷新眼睛几何图形
        /// </summary>
        private PathGeometry GetEyeGeometry()
        {
            // The right eye mirrors the left across the width: with width 150, x 37.5 becomes
            // 112.5.
            var rightPoint = new Point(Size.Width - KeyPoints[1].X, KeyPoints[1].Y);
            var leftEye = new EllipseGeometry(KeyPoints[1], EYE_WIDTH_RATE * Size.Width, EYE_HEIGHT_RATE * Size.Height);
            var rightEye = new EllipseGeometry(rightPoint, EYE_WIDTH_RATE * Size.Width, EYE_HEIGHT_RATE * Size.Height);
            return System.Windows.Media.Geometry.Combine(leftEye, rightEye, GeometryCombineMode.Union, null);
        }

        /// <summary>
        ///  刷新嘴巴几何图形
        /// </summary>
        private StreamGeometry GetMouthGeometry()
        {
            var endPoint = new Point(Size.Width - KeyPoints[2].X, KeyPoints[2].Y);
            // Half the mouth span is the arc's x radius (41 by default); the y radius uses the
            // absolute rate because a negative rate only flips the sweep.
            var radius = (endPoint.X - KeyPoints[2].X) / 2;
            var geometry = new StreamGeometry();
            using var context = geometry.Open();
            context.BeginFigure(KeyPoints[2], false, false);
            context.ArcTo(endPoint, new Size(radius, Math.Abs(_mouthHeightRate * Size.Height)), 0, false,
                IsClockWise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, false);
            return geometry;
        }

        protected override void SetSize(double width, double height)
        {
            // Both arguments are ignored; the size is twice the face centre, matching the ellipse
            // whose radii equal that centre.
            Size = new Size(KeyPoints[0].X * 2, KeyPoints[0].Y * 2);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            RefreshPen(DefaultPen);
            drawingContext.DrawGeometry(Fill, DefaultPen, _faceGeometry);
            // 笑脸黄色时，嘴巴和眼睛为白色
            var brush = ColorHelper.IsNoColor(Stroke?.ToString()) ? Brushes.White : Stroke;
            RefreshPen(_mouthPen);
            // Runs after RefreshPen, so its dash, thickness floor of 4 and brush are the values
            // the mouth is drawn with.
            RefreshMouthPen(brush);
            drawingContext.DrawGeometry(brush, DefaultPen, _eyeGeometry);
            drawingContext.DrawGeometry(brush, _mouthPen, _mouthGeometry);
        }

        private void RefreshMouthPen(Brush brush)
        {
            _mouthPen.DashStyle = new DashStyle(DashArray, 1);
            _mouthPen.Thickness = StrokeThickness < 4 ? 4 : StrokeThickness;
            _mouthPen.Brush = brush;
        }

        public override Geometry GetGeometrySaveInfo()
        {
            // Adjust 0 stores the signed mouth rate and adjust 1 stores the mouth's y as a
            // fraction of the height, so both survive a resize.
            return new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                    new AdjustSaveInfo { Id = "0", ScaleY = _mouthHeightRate },
                    new AdjustSaveInfo { Id = "1", ScaleY = KeyPoints[2].Y / Size.Height }
                }
            };
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // Values are applied as far as the list goes and nothing is redrawn here; adjust 1 is
            // scaled by the current Size.Height, so Size must already be set.
            var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
            if (adjusts == null)
            {
                return;
            }

            if (adjusts.Count > 0)
            {
                _mouthHeightRate = adjusts[0].ScaleY;
            }

            if (adjusts.Count > 1)
            {
                KeyPoints[2] = new Point(KeyPoints[2].X, adjusts[1].ScaleY * Size.Height);
            }
        }
    }
}
