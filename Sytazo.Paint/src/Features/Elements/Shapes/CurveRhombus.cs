/*
 * Draws a rectangle with corners rounded in diagonal pairs: top-left and bottom-right use radius1,
 * top-right and bottom-left use radius2, each a ratio of MinValue. The two control points sit on
 * the top edge where it meets each top corner's arc, and dragging one along the edge sets that
 * ratio. SetSymmetry swaps the ratios, and only the ratios are saved and restored.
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
    internal class CurveRhombus : ShapeBase
    {
        /// <summary>
        /// The defaults round the top-left and bottom-right corners by a fifth of MinValue and
        /// leave the other two square.
        /// </summary>
        private readonly double[] rates = {0.2, 0};
        private double radius1;
        private double radius2;

        public CurveRhombus()
        {
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(150, 0),
                new Point(0, 150)
            };
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // 0.857… is 6/7 of the width; once the other 1/7 reaches 20, width minus 20 is used.
            var widthAndHeight = 0.8571428571428571 * size.Width;
            // 最大占比：总宽度-20
            if (size.Width - widthAndHeight >= 20) widthAndHeight = size.Width - 20;
            // Example: width 100 gives 85.7, leaving 14.3, which is kept; width 210 gives 180,
            // leaving 30, so 190 is used.
            var result = new TextEditorLocationInfoSetResult();
            result.Width = widthAndHeight;
            return result;
        }

        public override void RedrawGeometry()
        {
            // The figure starts and runs its first line from ControlPoints, so
            // ClearAndSetControlPoints or DrawPreviewGeometry must already have placed them for
            // the current size and ratios.
            radius1 = MinValue * rates[0];
            radius2 = MinValue * rates[1];

            var roundPoints = GetRoundPoints();
            var geometry = new StreamGeometry();
            using (var geometryCxt = geometry.Open())
            {
                geometryCxt.BeginFigure(ControlPoints[0], true, true);
                geometryCxt.LineTo(ControlPoints[1], true, IsSmoothJoin);
                // An arc is skipped when its endpoints coincide, which happens when that corner's
                // radius is 0. Example: MinValue 150 with rates 0.2 and 0 gives radius1 30 and
                // radius2 0.
                if (!ControlPoints[1].Equals(roundPoints[0]))
                {
                    geometryCxt.ArcTo(
                        roundPoints[0],
                        new Size(radius2, radius2),
                        90,
                        false,
                        SweepDirection.Clockwise,
                        true,
                        IsSmoothJoin
                    );
                }

                geometryCxt.LineTo(roundPoints[1], true, IsSmoothJoin);
                if (!roundPoints[1].Equals(roundPoints[2]))
                {
                    geometryCxt.ArcTo(
                        roundPoints[2],
                        new Size(radius1, radius1),
                        90,
                        false,
                        SweepDirection.Clockwise,
                        true,
                        IsSmoothJoin
                    );
                }

                geometryCxt.LineTo(roundPoints[3], true, IsSmoothJoin);
                if (!roundPoints[3].Equals(roundPoints[4]))
                {
                    geometryCxt.ArcTo(
                        roundPoints[4],
                        new Size(radius2, radius2),
                        90,
                        false,
                        SweepDirection.Clockwise,
                        true,
                        IsSmoothJoin
                    );
                }

                geometryCxt.LineTo(roundPoints[5], true, IsSmoothJoin);
                if (!roundPoints[5].Equals(ControlPoints[0]))
                {
                    geometryCxt.ArcTo(
                        ControlPoints[0],
                        new Size(radius1, radius1),
                        90,
                        false,
                        SweepDirection.Clockwise,
                        true,
                        IsSmoothJoin
                    );
                }
            }

            BaseGeometry = geometry;
            InvalidateVisual();
        }

        /// <summary>
        /// Ends of the right, bottom and left sides in drawing order; each corner arc joins
        /// consecutive ends.
        /// </summary>
        private PointCollection GetRoundPoints()
        {
            var height = Size.Height;
            var width = Size.Width;
            return new PointCollection
            {
                // 右侧切角端点
                new Point(width, radius2),
                new Point(width, height - radius1),

                // 底部切角端点
                new Point(width - radius1, height),
                new Point(radius2, height),

                // 左侧切角端点
                new Point(0, height - radius2),
                new Point(0, radius1)
            };
        }

        protected override void ClearAndSetControlPoints()
        {
            // Radii are refreshed first, so handle 0 sits at (radius1, 0) and handle 1 at (Width -
            // radius2, 0).
            radius1 = MinValue * rates[0];
            radius2 = MinValue * rates[1];

            ControlPoints.Clear();

            ControlPoints.Add(0, new Point(radius1, 0)); // 左上角控制点
            ControlPoints.Add(1, new Point(Size.Width - radius2, 0)); // 右上角控制点
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Handles slide along the top edge only, and the pointer's y is dropped.
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }

            double minX;
            double maxX;
            // The bounds passed to the clamp keep handle 0 within MinValue / 2 of the left side
            // and any other index within MinValue / 2 of the right side, so a ratio stays at most
            // 0.5.
            if (index == 0)
            {
                minX = 0;
                maxX = MinValue * 0.5;
            }
            else
            {
                minX = Size.Width - MinValue * 0.5;
                maxX = Size.Width;
            }

            var xValue = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, minX, maxX);

            var newPoint = new Point(xValue, 0);
            // Example: with Width and MinValue 150, dragging handle 1 to x 120 stores 30 / 150 =
            // 0.2, so radius2 becomes 30.
            rates[index] = index == 0 ? xValue / MinValue : (Size.Width - xValue) / MinValue;
            ControlPoints[index] = newPoint;

            RedrawGeometry();
        }

        /// <summary>
        /// Entries "0" and "1" hold the radius1 and radius2 ratios in ScaleX.
        /// </summary>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var saveInfo = new PresetGeometry();
            saveInfo.GeometryType = ShapeType.ToString();
            saveInfo.Adjusts = new List<AdjustSaveInfo>
            {
                new()
                {
                    Id = "0",
                    ScaleX = rates[0]
                },
                new()
                {
                    Id = "1",
                    ScaleX = rates[1]
                }
            };
            return saveInfo;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // A missing or non-preset geometry leaves the shape unchanged, and each ratio is read
            // only if its entry exists.
            var adjustSaveInfos = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
            if (adjustSaveInfos is null)
            {
                return;
            }

            if (adjustSaveInfos.Count > 0)
            {
                rates[0] = adjustSaveInfos[0].ScaleX;
            }

            if (adjustSaveInfos.Count > 1)
            {
                rates[1] = adjustSaveInfos[1].ScaleX;
            }
        }

        /// <summary>
        /// Swapping the ratios mirrors the shape left to right because each diagonal pair takes the
        /// other's radius: 0.2 and 0 become 0 and 0.2, squaring the top-left corner and rounding
        /// the top-right.
        /// </summary>
        public override void SetSymmetry()
        {
            // 切换镜像状态
            IsMirror = !IsMirror;
            // 交换两个比例参数
            var temp = rates[0];
            rates[0] = rates[1];
            rates[1] = temp;
            // Handles are set first because RedrawGeometry starts from them.
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
