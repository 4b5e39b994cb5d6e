/*
 * Draws a triangle whose apex slides along the top edge while the base stays fixed. It starts
 * equilateral, 150 high and about 173.2 wide. The apex is the one handle: dragging it redraws the
 * outline and moves the text container, and its x is saved as a share of the width.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 等边三角形
    /// </summary>
    internal class TriangleShape : ShapeBase
    {
        public TriangleShape()
        {
            // Pow(3, 0.5)是根号3
            var wide = 150 / System.Math.Pow(3, 0.5); // 这个图形为等边三角形，根据高为150来计算出宽度，
            KeyPoints =
                new PointCollection
                {
                        // 坐标系原点是左上角的点
                        new Point(wide, 0), // 上顶点
                        new Point(wide * 2, 150), // 右边的顶点
                        new Point(0, 150) // 左边的顶点
                };
        }

        /// <summary>
        /// 设置文本定位信息
        /// </summary>
        protected override void SetTextLocationInfo()
        {
            // 等边三角形，上下顶点的文本占据宽度，是图片的二分之一；
            TextLocationInfo.Width = Size.Width / 2;

            // 顶部留出六分之一高度；
            TextLocationInfo.Margin = new Thickness(0, Size.Height * 0.16666666666666666, 0, 0);
            // The text container shifts by the apex's distance from the center. For example, a
            // centered apex gives 0 and an apex at x 0 of the 173.2 width gives about -86.6.
            TextLocationInfo.ContainerMargin = new Thickness(KeyPoints.First().X - Size.Width / 2, 0, 0, 0);
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(0, KeyPoints.First());
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }

            var x = point.X;

            // x is clamped to 0 through the full width, so the apex can sit right above either
            // base corner.
            if (point.X < 0)
            {
                x = 0;
            }
            else if (point.X > Size.Width)
            {
                x = Size.Width;
            }

            var p = new Point(x, 0);

            // The point is written at the caller's index, so only index 0 moves the apex. Text
            // placement is recomputed afterwards because it follows the apex.
            KeyPoints[index] = p;
            ControlPoints[index] = p;

            RedrawGeometry();

            SetTextLocationInfo();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                        new AdjustSaveInfo {Id = "0", ScaleX = ControlPoints[0].X / Size.Width},
                }
            };

            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if ((saveInfo.Geometry == null))
            {
                return;
            }

            var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjusts == null)
            {
                return;
            }

            KeyPoints[0] = new Point(adjusts[0].ScaleX * Size.Width, KeyPoints[0].Y);
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;

            // Only the apex moves, e.g. x 50 on width 173.2 becomes 123.2; reflecting the base
            // corners would just swap them.
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            RedrawGeometry();
            ClearAndSetControlPoints();

            SetTextLocationInfo();
        }
    }
}
