/*
 * Draws a pennant on a pole from seven key points: the pole's two edges at the top and bottom,
 * plus a triangular flag whose tip, key point 3, is the only drag handle. Dragging the tip moves
 * the flag's three points up or down together, clamped to the shape height, and repositions the
 * text editor inside the flag. Only the tip's vertical ratio is saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Thickness = System.Windows.Thickness;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 安全旗
    /// </summary>
    internal class FlagShape : ShapeBase
    {
        public FlagShape()
        {
            KeyPoints = new PointCollection()
            {
                new Point(0, 0),
                new Point(5, 0),
                new Point(5, 5),
                new Point(70, 35),
                new Point(5, 65),
                new Point(5, 180),
                new Point(0, 180)
            };
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size shapeSize)
        {
            // With the defaults, the pole width of 5 minus a quarter of the flag width of 65 gives
            // -11.25; the quarter applies only to the flag width. Width is two thirds of the flag
            // width (about 43.3). With height 180 the top margin is (35 - 90) * 2 = -110. The
            // container then shifts by -22.5, or by -1.25 when mirrored.
            var offset = (KeyPoints[1].X - KeyPoints[0].X - (KeyPoints[3].X - KeyPoints[2].X) / 4);

            var result = new TextEditorLocationInfoSetResult
            {
                Width = Math.Abs(((KeyPoints[3].X - KeyPoints[2].X) / 3) * 2),
                Margin = new Thickness(0, (KeyPoints[3].Y - shapeSize.Height / 2) * 2, 0, 0)
            };
            result.ContainerMargin = !IsMirror ? new Thickness(offset * 2, 0, 0, 0) : new Thickness(offset + 10, 0, 0, 0);
            return result;
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(3, KeyPoints[3]);
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Only vertical motion counts, and neighbours index-1 and index+1 are moved too, which
            // fits the tip at index 3. The offset is clamped so point 2 stays at or below the top
            // and point 4 at or above the bottom: dragging up 20 with point 2 at y 5 gives -5.
            var offset = point.Y - ControlPoints[index].Y;

            if (KeyPoints[index - 1].Y + offset < 0)
            {
                offset = -KeyPoints[index - 1].Y;
            }
            else if (KeyPoints[index + 1].Y + offset > Size.Height)
            {
                offset = Size.Height - KeyPoints[index + 1].Y;
            }

            KeyPoints[index - 1] = new Point(KeyPoints[index - 1].X, KeyPoints[index - 1].Y + offset);
            KeyPoints[index + 1] = new Point(KeyPoints[index + 1].X, KeyPoints[index + 1].Y + offset);
            KeyPoints[index] = new Point(KeyPoints[index].X, KeyPoints[index].Y + offset);
            ControlPoints[index] = KeyPoints[index];

            RedrawGeometry();
            SetTextLocationInfo();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString()
            };

            List<AdjustSaveInfo> resultList = new List<AdjustSaveInfo>(1)
            {
                new AdjustSaveInfo() {Id = "3", ScaleY = KeyPoints[3].Y/ Size.Height},
            };

            geometry.Adjusts = resultList;
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null) return;

            var offsetIndex = new[] { 2, 3, 4 };

            var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjusts == null) return;

            // Moves points 2, 3 and 4 by the gap between the saved tip height and the current one.
            // A ratio of 0.5 with height 180 and the tip at 35 gives 55, putting them at 60, 90
            // and 120. The first adjust is read whatever its Id.
            var offset = adjusts[0].ScaleY * Size.Height - KeyPoints[3].Y;

            foreach (var index in offsetIndex)
            {
                KeyPoints[index] = new Point(KeyPoints[index].X, KeyPoints[index].Y + offset);
            }
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            ClearAndSetControlPoints();
            RedrawGeometry();
            // Text location is refreshed too, since the container margin depends on IsMirror.
            SetTextLocationInfo();
        }
    }
}
