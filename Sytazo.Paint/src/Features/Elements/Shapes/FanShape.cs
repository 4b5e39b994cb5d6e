/*
 * Draws a pie-slice shape from three key points: a start point on the rim, the centre, and an end
 * point on the rim. The figure runs from the start point to the centre, then to the end point, and
 * an elliptical arc of EllipseSize closes it back to the start. Drag handles exist only for the
 * two rim points, and a dragged point is projected onto the ellipse around the centre. Every
 * change ends in RedrawGeometry, which rebuilds BaseGeometry and sets Size from its bounds. Save
 * info stores the points and radii as ratios of Size, so SetGeometrySaveInfo needs Size already
 * set to the target size.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 扇形
    /// </summary>
    internal class FanShape : ShapeBase
    {
        private Size  _ellipseSize;

        public FanShape()
        {
            // Defaults: radii of 75 around the centre (75,75), with the rim points straight above
            // and to the right of it.
            EllipseSize = new Size(75, 75);
            KeyPoints = new PointCollection()
            {
                new Point(75, 0),
                new Point(75, 75),
                new Point(150, 75)
            };
        }

        public Size EllipseSize
        {
            get => _ellipseSize;
            set => _ellipseSize = value;
        }

        public override void RedrawGeometry()
        {
            var geometry = new StreamGeometry();

            using (var ctx = geometry.Open())
            {

                ctx.BeginFigure(KeyPoints[0], true, true);
                ctx.LineTo(KeyPoints[1], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[2], true, IsSmoothJoin);
                var vector1 = KeyPoints[0] - KeyPoints[1];
                var vector2 = KeyPoints[2] - KeyPoints[1];
                // AngleBetween gives the signed angle from the start arm to the end arm. For the
                // defaults, (0,-75) to (75,0) gives 90, so unmirrored isLargeArc is true and the
                // clockwise arc from the end point back to the start takes the long way round.
                var result = Vector.AngleBetween(vector1, vector2);
                // Reflecting the points reverses their orientation, so when mirrored both the sign
                // test and the sweep direction are inverted to give the reflected arc.
                bool isLargeArc =  IsMirror ? result < 0 : result > 0;
                SweepDirection sweepDir = IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

                ctx.ArcTo(KeyPoints[0], EllipseSize, 0, isLargeArc, sweepDir, true, IsSmoothJoin);
            }

            BaseGeometry = geometry;
            // Size follows the geometry's bounds, and the save ratios and SetSymmetry both work
            // from it.
            Size = BaseGeometry.Bounds.Size;

            InvalidateVisual();
        }

        public override void RefreshKeyPoints()
        {
            ClearAndSetControlPoints();

            RedrawGeometry();

            SetTextLocationInfo();
        }

        public override void RefreshPointsByGeometryBounds()
        {
            var bounds = BaseGeometry.Bounds;
            // Adding this vector moves the bounds' top-left onto the origin; bounds at left -10,
            // top 5 add (10,-5) to every key point.
            var vector = new Vector(-bounds.Left, -bounds.Top);

            for (var i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] += vector;
            }

            ClearAndSetControlPoints();

            RedrawGeometry();
        }

        protected override void ClearAndSetControlPoints()
        {
            // Only the rim points get handles, keyed by key point index, so the centre is not
            // dragged directly.
            ControlPoints.Clear();
            ControlPoints.Add(0, KeyPoints[0]);
            ControlPoints.Add(2, KeyPoints[2]);
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
                return;

            // The pointer position is replaced by the point where the line from the centre through
            // it meets the ellipse, so a rim point stays on the rim.
            var p = GetNewControlPoint(point);

            KeyPoints[index] = p;
            ControlPoints[index] = p;
            RedrawGeometry();
        }

        private Point GetNewControlPoint(Point point)
        {
            // 返回圆边与控制点-圆心延长线的交点
            return ShapeElementHelper.GetLineAndEllipseInteractionPoint(point, KeyPoints[1],
                new Size(EllipseSize.Width, EllipseSize.Height));
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString()
            };

            // Each value is divided by the current Size: with Size 150x150, KeyPoints[2] =
            // (150,75) saves as 1 and 0.5. Id 3 holds the ellipse radii.
            List<AdjustSaveInfo> resultList = new()
            {
                new AdjustSaveInfo() { Id = "0", ScaleX = KeyPoints[0].X / Size.Width, ScaleY = KeyPoints[0].Y / Size.Height },
                new AdjustSaveInfo() { Id = "1", ScaleX = KeyPoints[1].X / Size.Width, ScaleY = KeyPoints[1].Y / Size.Height },
                new AdjustSaveInfo() { Id = "2", ScaleX = KeyPoints[2].X / Size.Width, ScaleY = KeyPoints[2].Y / Size.Height },
                new AdjustSaveInfo() { Id = "3", ScaleX = EllipseSize.Width / Size.Width, ScaleY = EllipseSize.Height / Size.Height },
            };

            geometry.Adjusts = resultList;
            return geometry;
        }


        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // Each adjust is applied only if present, so a shorter list leaves the later values as
            // they are. Ratios are scaled by the current Size, and nothing is redrawn here.
            var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
            if (adjusts == null) return;
            if (adjusts.Count > 0)
                KeyPoints[0] = new Point(Size.Width * adjusts[0].ScaleX, Size.Height * adjusts[0].ScaleY);

            if (adjusts.Count > 1)
                KeyPoints[1] = new Point(Size.Width * adjusts[1].ScaleX, Size.Height * adjusts[1].ScaleY);

            if (adjusts.Count > 2)
                KeyPoints[2] = new Point(Size.Width * adjusts[2].ScaleX, Size.Height * adjusts[2].ScaleY);

            if (adjusts.Count > 3)
                EllipseSize = new Size(Size.Width * adjusts[3].ScaleX, Size.Height * adjusts[3].ScaleY);
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // Reflects each point across the width: with width 150, (150,75) becomes (0,75) and
            // (75,0) stays where it is.
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            KeyPoints[1] = new Point(Size.Width - KeyPoints[1].X, KeyPoints[1].Y);
            KeyPoints[2] = new Point(Size.Width - KeyPoints[2].X, KeyPoints[2].Y);
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
