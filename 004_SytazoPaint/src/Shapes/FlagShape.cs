/*
 * Defines a flag outline of seven key points: a thin pole running the full height with a
 * triangular pennant whose points 2 to 4 have its tip at point 3. A single handle on the tip drags
 * the whole pennant up or down, kept inside the shape's height, and the text area is placed from
 * the tip and pole positions. The pennant's position is saved as the tip's fraction of the height
 * and reapplied as an offset on load. The geometry comes from the inherited RedrawGeometry, which
 * is not overridden here.
 */
using Sytazo.Storage.Standard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Shapes
{
    class FlagShape : ShapeBase
    {
        public FlagShape()
        {
            KeyPoints = new PointCollection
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

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // The handle is keyed by index 3, so index - 1 and index + 1 in DrawPreviewGeometry
            // address pennant points 2 and 4.
            ControlPoints.Add(3, KeyPoints[3]);
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // The delta is clamped so point 2 stays at or below 0 and point 4 at or above the
            // height; e.g. point 2 at y 5 dragged up by 10 gives -5 < 0, so the delta becomes -5
            // and points 2, 3 and 4 land at 0, 30 and 60.
            double deltY = point.Y - ControlPoints[index].Y;
            if (KeyPoints[index - 1].Y + deltY < 0)
            {
                deltY = -KeyPoints[index - 1].Y;
            }
            else if (KeyPoints[index + 1].Y + deltY > Size.Height)
            {
                deltY = Size.Height - KeyPoints[index + 1].Y;
            }
            // All three pennant points move by the same delta, so the pennant keeps its shape.
            KeyPoints[index - 1] = new Point(KeyPoints[index - 1].X, KeyPoints[index - 1].Y + deltY);
            KeyPoints[index + 1] = new Point(KeyPoints[index + 1].X, KeyPoints[index + 1].Y + deltY);
            KeyPoints[index] = new Point(KeyPoints[index].X, KeyPoints[index].Y + deltY);
            ControlPoints[index] = KeyPoints[index];
            RedrawGeometry();
            SetTextLocationInfo();
        }

        protected override void SetTextLocationInfo()
        {
            // Text width is two thirds of the pennant depth; the defaults (70 - 5) give about
            // 43.3.
            TextLocationInfo.Width = Math.Abs((KeyPoints[3].X - KeyPoints[2].X) / 3 * 2);
            // The top margin is twice the tip's offset from mid-height, so text rises or drops
            // with the pennant.
            TextLocationInfo.Margin = new Thickness()
            {
                Top = (KeyPoints[3].Y - Size.Height / 2) * 2
            };

            // For the default points this is 5 - 65/4 = -11.25, giving a left margin of -22.5
            // unmirrored and -1.25 mirrored.
            var width = KeyPoints[1].X - KeyPoints[0].X - (KeyPoints[3].X - KeyPoints[2].X) / 4;

            TextLocationInfo.ContainerMargin = !IsMirror ?
                new Thickness()
                {
                    Left = width * 2
                } : new Thickness()
                {
                    Left = width + 10
                };
        }

        public override Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // The tip height is saved as a fraction of the shape height, so it stays valid if the
            // shape is resized.
            PresetGeometry geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                    new AdjustSaveInfo { Id = "3", ScaleY = KeyPoints[3].Y / Size.Height }
                }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }
            List<int> indexes = new List<int>() { 2, 3, 4 };
            var geometry = (PresetGeometry)saveInfo.Geometry;
            if (geometry.Adjusts == null)
            {
                return;
            }
            // The offset moves the tip to its saved fraction; e.g. fraction 0.5, height 180 and
            // tip at 35 give a delta of 55, moving points 2, 3 and 4 to 60, 90 and 120.
            var deltY = geometry.Adjusts[0].ScaleY * Size.Height - KeyPoints[3].Y;
            foreach (int index in indexes)
            {
                KeyPoints[index] = new Point(KeyPoints[index].X, KeyPoints[index].Y + deltY);
            }
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            // The handle is rebuilt after mirroring so it follows the tip's new position.
            ClearAndSetControlPoints();
            RedrawGeometry();
            SetTextLocationInfo();
        }
    }
}
