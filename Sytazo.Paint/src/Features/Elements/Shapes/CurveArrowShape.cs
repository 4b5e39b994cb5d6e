/*
 * Draws a curved arrow as one closed outline of eleven points: a vertical shaft on the left, or
 * the right when mirrored, bends through an inner and an outer arc into a horizontal head pointing
 * at the opposite edge. The stored state is two ratios of MinValue, head length and shaft width.
 * GetAllPoints turns them and Size into the point list that RedrawGeometry draws and
 * ClearAndSetControlPoints reads. Dragging a handle edits the points and writes the matching ratio
 * back, so rebuilds keep the drag.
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
    internal class CurveArrowShape : ShapeBase
    {
        /// <summary>
        /// The reference design is 120 by 120; 30 / 120 = 0.25 is the default for both ratios and
        /// is also the fixed head half-height ratio.
        /// </summary>
        private static readonly Size RawSize = new(120, 120);
        /// <summary>
        /// rates[0] is head length and rates[1] shaft width, each as a fraction of MinValue.
        /// </summary>
        private readonly double[] rates;
        private static readonly double standardRate = 30 / RawSize.Height;
        private const double ArrowHeadWidth = 60;

        /// <summary>
        /// Built only by RefreshOwnPoints and SetSymmetry, one of which must run before anything
        /// indexes it.
        /// </summary>
        private List<Point> allPoints;

        public CurveArrowShape()
        {
            rates = new[] {30 / RawSize.Width, 30 / RawSize.Height};

            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(0, 120),
                new Point(120, 0)
            };
        }

        public override void RedrawGeometry()
        {
            // Inner arc radii are the gaps between points 5 and 6, and the outer arc uses 60 / 120
            // of MinValue; in the example below these are 30 and 60.
            var arrowHeadSize = new Size(
                Math.Abs(allPoints[5].X - allPoints[6].X),
                Math.Abs(allPoints[5].Y - allPoints[6].Y)
            );
            var arrowNecklineSize = new Size(
                ArrowHeadWidth * MinValue / RawSize.Width,
                ArrowHeadWidth * MinValue / RawSize.Height
            );

            var geometry = new StreamGeometry();
            using (var geometryCxt = geometry.Open())
            {
                geometryCxt.BeginFigure(allPoints[0], true, true);
                geometryCxt.LineTo(allPoints[1], true, IsSmoothJoin);
                geometryCxt.LineTo(allPoints[2], true, IsSmoothJoin);
                geometryCxt.LineTo(allPoints[3], true, IsSmoothJoin);
                geometryCxt.LineTo(allPoints[4], true, IsSmoothJoin);
                geometryCxt.LineTo(allPoints[5], true, IsSmoothJoin);
                // Mirroring reverses the outline's orientation, so each arc's sweep flips with
                // IsMirror to keep the curve bending the same way relative to the shaft.
                geometryCxt.ArcTo(
                    allPoints[6],
                    arrowHeadSize,
                    0,
                    false,
                    IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                    true,
                    IsSmoothJoin
                );
                geometryCxt.LineTo(allPoints[7], true, IsSmoothJoin);
                geometryCxt.LineTo(allPoints[8], true, IsSmoothJoin);
                geometryCxt.LineTo(allPoints[9], true, IsSmoothJoin);
                // The closed figure adds the straight edge from point 10 back to point 0.
                geometryCxt.ArcTo(
                    allPoints[10],
                    arrowNecklineSize,
                    0,
                    false,
                    IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise,
                    true,
                    IsSmoothJoin
                );
            }

            BaseGeometry = geometry;
            InvalidateVisual();
        }

        /// <summary>
        /// 更新自己绘制的路径信息（为了复用矫正位置的代码，与矩形不相同）
        /// </summary>
        protected override void RefreshOwnPoints(double offsetx, double offsety)
        {
            // Offsets are ignored: the points are rebuilt from the current Size and ratios.
            allPoints = GetAllPoints();
        }

        /// <summary>
        /// 获取路径的所有点
        /// </summary>
        private List<Point> GetAllPoints()
        {
            // Example with Size 120 by 120, MinValue 120 and default ratios: head base x 90, head
            // half-height 30, shaft width 30.
            var arrowHeadX = Size.Width - MinValue * rates[0];
            var arrowHeadHalfY = MinValue * standardRate;
            var arrowBodyWidth = MinValue * rates[1];

            return IsMirror
                ? GetAllSymmetryPoints(arrowHeadX, arrowHeadHalfY, arrowBodyWidth)
                : GetAllPoints(arrowHeadX, arrowHeadHalfY, arrowBodyWidth);
        }

        /// <summary>
        /// 箭头非镜像排序的绘制点
        /// </summary>
        private List<Point> GetAllPoints(double arrowHeadX, double arrowHeadHalfY, double arrowBodyWidth)
        {
            // In that example: head (90, 15), (90, 0), tip (120, 30), (90, 60), (90, 45); inner
            // curve (60, 45) to (30, 75); shaft foot (30, 120), (0, 120); outer curve (0, 75) to
            // (60, 15).
            var allPoints = new List<Point>
            {
                new(arrowHeadX, arrowHeadHalfY - arrowBodyWidth / 2),
                new(arrowHeadX, 0),
                new(Size.Width, arrowHeadHalfY),
                new(arrowHeadX, arrowHeadHalfY * 2),
                new(arrowHeadX, arrowHeadHalfY + arrowBodyWidth / 2),
                new(ArrowHeadWidth * MinValue / RawSize.Width, arrowHeadHalfY + arrowBodyWidth / 2),
                new(arrowBodyWidth, arrowHeadHalfY - arrowBodyWidth / 2 + ArrowHeadWidth * MinValue / RawSize.Height),
                new(arrowBodyWidth, Size.Height),
                new(0, Size.Height),
                new(0, arrowHeadHalfY - arrowBodyWidth / 2 + ArrowHeadWidth * MinValue / RawSize.Height),
                new(ArrowHeadWidth * MinValue / RawSize.Width, arrowHeadHalfY - arrowBodyWidth / 2)
            };
            return allPoints;
        }

        /// <summary>
        /// 箭头镜像排序的绘制点，镜像排序是为了顺时针绘制
        /// </summary>
        private List<Point> GetAllSymmetryPoints(double arrowHeadX, double arrowHeadHalfY, double arrowBodyWidth)
        {
            // In the example the tip becomes (0, 30) and the shaft moves to the right edge.
            var allPoints = new List<Point>();

            // 箭头逆时针绘制计算出来的绘制点与镜像的绘制点有以下关系：
            // mirrorX = Size.Width - necailineX;
            // mirrorY = necailineY;
            allPoints.Add(new Point(Size.Width - arrowHeadX, arrowHeadHalfY - arrowBodyWidth / 2));
            allPoints.Add(new Point(Size.Width - arrowHeadX, 0));
            allPoints.Add(new Point(Size.Width - Size.Width, arrowHeadHalfY));
            allPoints.Add(new Point(Size.Width - arrowHeadX, arrowHeadHalfY * 2));
            allPoints.Add(new Point(Size.Width - arrowHeadX, arrowHeadHalfY + arrowBodyWidth / 2));
            allPoints.Add(new Point(
                Size.Width - ArrowHeadWidth * MinValue / RawSize.Width,
                arrowHeadHalfY + arrowBodyWidth / 2
            ));
            allPoints.Add(new Point(
                Size.Width - arrowBodyWidth,
                arrowHeadHalfY - arrowBodyWidth / 2 + ArrowHeadWidth * MinValue / RawSize.Height
            ));
            allPoints.Add(new Point(Size.Width - arrowBodyWidth, Size.Height));
            allPoints.Add(new Point(Size.Width - 0, Size.Height));
            allPoints.Add(new Point(
                Size.Width - 0,
                arrowHeadHalfY - arrowBodyWidth / 2 + ArrowHeadWidth * MinValue / RawSize.Height
            ));
            allPoints.Add(new Point(
                Size.Width - ArrowHeadWidth * MinValue / RawSize.Width,
                arrowHeadHalfY - arrowBodyWidth / 2
            ));

            return allPoints;
        }

        /// <summary>
        /// Handle keys are point indices: 1 is the head's upper base corner, 7 the inner foot of
        /// the shaft.
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(1, allPoints[1]);
            ControlPoints.Add(7, allPoints[7]);
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Allowed x: handle 1 within MinValue / 2 of the head's edge, handle 7 between 0.5 and
            // MinValue / 2 from the shaft's outer side; mirrored ranges are measured from the
            // other edge.
            var minX = IsMirror ? 0 : Size.Width - MinValue * 1 / 2;
            var maxX = IsMirror ? MinValue * 1 / 2 : Size.Width;
            var minY = IsMirror ? Size.Width - MinValue * 1 / 2 : 0.5;
            var maxY = IsMirror ? Size.Width : MinValue * 1 / 2;

            if (index == 1)
            {
                // All four points on the head base line move together. Example: with Width and
                // MinValue 120, dragging to x 100 stores rates[0] = 20 / 120.
                var x = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, minX, maxX);
                allPoints[0] = new Point(x, allPoints[0].Y);
                allPoints[1] = new Point(x, allPoints[1].Y);
                allPoints[3] = new Point(x, allPoints[3].Y);
                allPoints[4] = new Point(x, allPoints[4].Y);

                rates[0] = IsMirror ? x / MinValue : (Size.Width - x) / MinValue;
            }
            else if (index == 7)
            {
                var x = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, minY, maxY);
                // Half the width change goes to each side, so the shaft widens about the head's
                // centre line: x 30 to 40 moves point 4 down and point 0 up by 5 and stores
                // rates[1] = 40 / 120.
                var moveLength = IsMirror ? -(x - allPoints[7].X) / 2 : (x - allPoints[7].X) / 2;
                allPoints[7] = new Point(x, allPoints[7].Y);

                allPoints[4] = new Point(allPoints[4].X, allPoints[4].Y + moveLength);
                allPoints[0] = new Point(allPoints[0].X, allPoints[0].Y - moveLength);
                allPoints[5] = new Point(allPoints[5].X, allPoints[5].Y + moveLength);
                allPoints[6] = new Point(x, allPoints[6].Y - moveLength);
                allPoints[9] = new Point(allPoints[9].X, allPoints[9].Y - moveLength);
                allPoints[10] = new Point(allPoints[10].X, allPoints[10].Y - moveLength);

                rates[1] = IsMirror ? (Size.Width - x) / MinValue : x / MinValue;
            }

            // Handles are re-read from the updated points before redrawing; any other index only
            // refreshes them.
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        /// <summary>
        /// Id "1" holds the head-length ratio and Id "2" the shaft-width ratio, both in ScaleX.
        /// </summary>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var saveInfo = new PresetGeometry();
            saveInfo.GeometryType = ShapeType.ToString();
            saveInfo.Adjusts = new List<AdjustSaveInfo>
            {
                new()
                {
                    Id = "1",
                    ScaleX = rates[0]
                },
                new()
                {
                    Id = "2",
                    ScaleX = rates[1]
                }
            };
            return saveInfo;
        }

        /// <summary>
        /// Restores the ratios only, reading the first two entries by position; the points follow
        /// at the next RefreshOwnPoints or SetSymmetry.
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

            rates[0] = adjustSaveInfos[0].ScaleX;
            rates[1] = adjustSaveInfos[1].ScaleX;
        }

        /// <summary>
        /// 设置镜像状态
        /// </summary>
        public override void SetSymmetry()
        {
            // The flag flips before rebuilding so GetAllPoints picks the mirrored layout; the
            // ratios carry over, keeping earlier drags.
            IsMirror = !IsMirror;
            allPoints = GetAllPoints();
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
