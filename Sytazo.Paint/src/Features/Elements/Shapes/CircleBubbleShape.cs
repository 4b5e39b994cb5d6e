/*
 * Draws a speech bubble: an ellipse filling the CircleWidth by CircleHeight box, united with a
 * triangular tail whose tip is stored as two ratios of that box. One control point sits on the
 * tip. Dragging it through DrawPreviewGeometry rewrites the ratios and redraws, and SetSymmetry
 * flips the tip horizontally. The save methods persist the ratios, so the tail keeps its relative
 * position when the box changes size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class CircleBubbleShape : ShapeBase
    {
        private double _circleHeight;
        private double _circleWidth;

        public double CircleWidth
        {
            get => _circleWidth;
            set => _circleWidth = value;
        }

        public double CircleHeight
        {
            get => _circleHeight;
            set => _circleHeight = value;
        }

        public CircleBubbleShape()
        {
            CircleWidth = 150;
            CircleHeight = 100;
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        /// <summary>
        /// Tip position as fractions of the box; a Y ratio above 1, like the default 1.13, puts the
        /// tip below the ellipse.
        /// </summary>
        private double triangleFirstRateParam = 0.1;
        private double triangleSecondRateParam = 1.13;
        private bool isTriangleState = true;

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            var result = new TextEditorLocationInfoSetResult();
            result.Width = 0.6 * size.Width;
            return result;
        }

        public sealed override void RedrawGeometry()
        {
            // With the defaults on a 150 by 100 box the tip lands at (15, 113).
            var bubblePoint = new Point(triangleFirstRateParam * CircleWidth, triangleSecondRateParam * CircleHeight);
            var circleRadius = CircleWidth / 2;
            var circleHeight = CircleHeight / 2;
            var ellipseGroup = new EllipseGeometry(new Point(circleRadius, circleHeight), circleRadius, circleHeight);
            var triangleGroup = new StreamGeometry();

            // The tail's base points lie inside the ellipse, so the union hides the base and only
            // the tip shows.
            GetTrianglePoints(bubblePoint, out var trianglePoint1, out var trianglePoint2);
            using (var triangleGeometry = triangleGroup.Open())
            {
                triangleGeometry.BeginFigure(bubblePoint, true, true);
                triangleGeometry.LineTo(trianglePoint1, true, IsSmoothJoin);
                triangleGeometry.LineTo(trianglePoint2, true, IsSmoothJoin);
            }

            // Union gives one outline, so no stroke is drawn where the tail meets the ellipse.
            var combineGeometry = System.Windows.Media.Geometry.Combine(ellipseGroup, triangleGroup, GeometryCombineMode.Union, null);
            BaseGeometry = combineGeometry;
            InvalidateVisual();

            SetSize(CircleWidth, CircleHeight);
        }

        /// <summary>
        /// Example: centre (75, 50) and tip (15, 113) give a direction of length about 87; the unit
        /// perpendiculars scaled by 100 / 3 give base points near (99.1, 73.0) and (50.9, 27.0).
        /// </summary>
        private void GetTrianglePoints(Point bubblePoint, out Point trianglePoint1, out Point trianglePoint2)
        {
            var center = new Point(CircleWidth / 2, CircleHeight / 2);
            // If the tip lands on the centre, dir has zero length and the tail collapses onto
            // the centre.
            var dir = (bubblePoint - center) as Vector?;
            var dirLength = Math.Pow(
                dir.Value.X * dir.Value.X + dir.Value.Y * dir.Value.Y, 0.5
            );
            if (dirLength == 0)
            {
                trianglePoint1 = center;
                trianglePoint2 = center;
                return;
            }
            var vertical1 = new Vector(+dir.Value.Y / dirLength, -dir.Value.X / dirLength);
            var vertical2 = new Vector(-dir.Value.Y / dirLength, +dir.Value.X / dirLength);
            var distance = Math.Min(CircleWidth, CircleHeight) * 3 / 9;
            trianglePoint1 = center + vertical1 * distance;
            trianglePoint2 = center + vertical2 * distance;
        }

        protected override void SetSize(double width, double height)
        {
            base.SetSize(width, height);
            SetTextLocationInfo();
        }

        /// <summary>
        /// The only handle, key 0, uses the same ratios as RedrawGeometry, so after the ratios or
        /// size change both need calling to agree.
        /// </summary>
        protected sealed override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(0, new Point(triangleFirstRateParam * CircleWidth, triangleSecondRateParam * CircleHeight));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Only handle 0 exists; the pointer then becomes the new ratios of the current box, so
            // (30, 120) on a 150 by 100 box gives 0.2 and 1.2.
            if (index != 0)
            {
                return;
            }

            isTriangleState = true;
            triangleFirstRateParam = point.X / CircleWidth;
            triangleSecondRateParam = point.Y / CircleHeight;

            var pointA = new Point(CircleWidth / 4, CircleHeight / 2);
            var pointB = new Point(CircleWidth * 3 / 4, CircleHeight / 2);
            // 参考点与控制点连接后的向量
            var lineA = pointA - point;
            var lineB = pointB - point;
            // x轴方向的向量
            var xAxisDir = new Vector(1, 0);
            // 各向量与x轴方向的夹角，以度为单位
            var angleA = Math.Abs(Vector.AngleBetween(lineA, xAxisDir));
            var angleB = Math.Abs(Vector.AngleBetween(lineB, xAxisDir));
            if (angleA < 20 || angleA > 160 || angleB < 20 || angleB > 160)
            {
                isTriangleState = false;
            }

            ControlPoints[index] = point;
            RedrawGeometry();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var saveInfo = new PresetGeometry();
            saveInfo.GeometryType = ShapeType.ToString();
            saveInfo.Adjusts = new List<AdjustSaveInfo>
            {
                new()
                {
                    Id = "0",
                    ScaleX = triangleFirstRateParam,
                    ScaleY = triangleSecondRateParam
                }
            };
            return saveInfo;
        }

        /// <summary>
        /// Restores the ratios and box size only; the geometry and handle follow at the next
        /// RedrawGeometry and ClearAndSetControlPoints. A Geometry of another type makes the direct
        /// cast throw.
        /// </summary>
        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry is null)
            {
                return;
            }

            var presetGeometry = (PresetGeometry) saveInfo.Geometry;
            var adjustSaveInfos = presetGeometry.Adjusts;
            if (adjustSaveInfos is null)
            {
                return;
            }

            triangleFirstRateParam = adjustSaveInfos[0].ScaleX;
            triangleSecondRateParam = adjustSaveInfos[0].ScaleY;
            CircleHeight = saveInfo.Height;
            CircleWidth = saveInfo.Width;
        }

        /// <summary>
        /// Mirrors the tip about the vertical centre line: an X ratio of 0.1 becomes 0.9, moving
        /// the tip from x 15 to 135 on a 150-wide box.
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            triangleFirstRateParam = 1 - triangleFirstRateParam;
            RedrawGeometry();
            ClearAndSetControlPoints();
        }
    }
}
