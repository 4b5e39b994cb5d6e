/*
 * DrawingContext helpers that draw rectangles and lines aligned to device pixels, plus a helper
 * that rounds a thickness to the system DPI. Each drawing method pushes a GuidelineSet built from
 * the input coordinates and draws with positions shifted by half the pen thickness. It then pops
 * the set again, so each push is matched by one Pop. GetRoundDpiScaledThickness works on its own
 * and reads the system DPI factor.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    // 绘制辅助类 - 对齐操作 - 像素对齐
    /* 当给 DrawingCanvas 设置 UseLayoutRounding = true 和 SnapsToDevicePixels = true 可以缓解虚化问题 */
    public static class SnapDrawingExtensions
    {
        public static void DrawSnappedRectangle([NotNull] this DrawingContext dc, [CanBeNull] Brush fill, [CanBeNull] Pen pen, Rect rect)
        {
            if (dc is null)
            {
                throw new ArgumentNullException(nameof(dc));
            }
            #region 精准设置区域
            // The guidelines sit on the rectangle's outer edges, before any pen inset.
            dc.PushGuidelineSet(new GuidelineSet(new[] { rect.Left, rect.Right }, new[] { rect.Top, rect.Bottom }));
            #endregion

            #region 绘制矩形区域
            if (!(fill is null))
            {
                // The fill covers the full rectangle; only the border is inset.
                Rect halfRect = rect;
                dc.DrawRectangle(fill, null, halfRect);
            }
            #endregion

            #region 绘制边框
            if (!(pen is null))
            {
                double thickness = pen.Thickness;
                #region 坐标对齐，避免边框渲染虚化
                // 矩形是填充笔刷进行渲染的，边框是画笔进行渲染的
                var halfThickness = thickness / 2;
                /* 
                 * 画笔渲染偏移量 = 画笔粗细/2
                 */
                // 偏移坐标
                double offSetX = rect.Left + halfThickness;
                double offSetY = rect.Top + halfThickness;
                // 偏移尺寸：为了防止偏移之后尺寸扩大
                double offSetWidth = rect.Width - thickness <= 0 ? 0 : rect.Width - thickness;
                double offSetHeight = rect.Height - thickness <= 0 ? 0 : rect.Height - thickness;
                // Clamping to zero keeps Rect from receiving a negative size, which it rejects.
                // Example: rect (0,0,10,10) with thickness 2 gives (1,1,8,8), whose centered
                // stroke spans 0 to 10.
                Rect halfRect = new Rect(offSetX, offSetY, offSetWidth, offSetHeight);
                #endregion
                dc.DrawRectangle(null, pen, halfRect);
            }
            #endregion

            #region 取消精准设置区域
            // Pops the guideline set pushed above; it runs for any combination of null fill and
            // null pen.
            dc.Pop();
            #endregion
        }

        public static void DrawSnappedLine([NotNull] this DrawingContext dc, [CanBeNull] Pen pen, Point startPoint, Point endPoint)
        {
            if (dc is null)
            {
                throw new ArgumentNullException(nameof(dc));
            }
            #region 只重置线条宽度
            // A null pen draws nothing and pushes no guidelines, so Push and Pop stay paired
            // inside this block.
            if (!(pen is null))
            {
                double thickness = pen.Thickness;
                #region 坐标对齐，避免边框渲染虚化
                double halfThickness = thickness / 2;
                #endregion
                #region 线条对齐，精准绘制
                dc.PushGuidelineSet(new GuidelineSet(
                  new[] { startPoint.X, endPoint.X },
                  new[] { startPoint.Y, endPoint.Y }));
                #endregion
                double leftOffset, topOffset, rightOffset, bottomOffset;
                // On each axis, an end more than the thickness away from the other is pushed
                // outward by half the thickness. When the ends are within the thickness of each
                // other, both move by +half instead.
                if (startPoint.X - thickness > endPoint.X)
                {
                    leftOffset = halfThickness;
                    rightOffset = -halfThickness;
                }
                else if (startPoint.X + thickness < endPoint.X)
                {
                    leftOffset = -halfThickness;
                    rightOffset = halfThickness;
                }
                else
                {
                    leftOffset = halfThickness;
                    rightOffset = halfThickness;
                }
                if (startPoint.Y - thickness > endPoint.Y)
                {
                    topOffset = halfThickness;
                    bottomOffset = -halfThickness;
                }
                else if (startPoint.Y + thickness < endPoint.Y)
                {
                    topOffset = -halfThickness;
                    bottomOffset = halfThickness;
                }
                else
                {
                    topOffset = halfThickness;
                    bottomOffset = halfThickness;
                }
                // Example: (0,5)→(10,5) with thickness 2 takes offsets -1/+1 on X and the equal
                // case +1/+1 on Y, drawing (-1,6)→(11,6).
                dc.DrawLine(
                    pen,
                    new Point(startPoint.X + leftOffset, startPoint.Y + topOffset),
                    new Point(endPoint.X + rightOffset, endPoint.Y + bottomOffset));
                dc.Pop();
                #endregion
            }
        }

        public static void DrawSnappedLinesBetweenPoints([NotNull] this DrawingContext dc, Pen pen, params Point[] points)
        {
            if (dc is null)
            {
                throw new ArgumentNullException(nameof(dc));
            }
            #region 对齐边框到像素网格上
            GuidelineSet guidelines = new GuidelineSet();
            // The guidelines use the original points, before the half-thickness shift below.
            foreach (Point pt in points)
            {
                guidelines.GuidelinesX.Add(pt.X);
                guidelines.GuidelinesY.Add(pt.Y);
            }
            #endregion

            double half = pen.Thickness / 2;

            // Each point moves by +half thickness on both axes; for example, (0,0) with a pen 2
            // wide becomes (1,1).
            points = points.Select(p => new Point(p.X + half, p.Y + half)).ToArray();

            dc.PushGuidelineSet(guidelines);
            // Points are taken in pairs (0,1), (2,3) and so on, not as a chain. An odd final point
            // is ignored, so three points draw one line.
            for (int i = 0; i < points.Length - 1; i += 2)
            {
                dc.DrawLine(pen, points[i], points[i + 1]);
            }
            dc.Pop();
        }

        /// <summary>
        /// 获取基于有效 Dpi缩放 的舍入厚度
        /// </summary>
        /// <param name="thickness">渲染标准 100% Dpi 时的厚度</param>
        /// <returns>舍入的 Dpi 缩放的厚度</returns>
        public static double GetRoundDpiScaledThickness(double thickness)
        {
            // 转换统一单位
            var factorX = Sytazo.Windows.Dpi.System.FactorX;
            // Example: factor 1.5 and thickness 3 give 2; the factor then rounds to 2 and the
            // result is 4. A factor of 1.25 rounds to 1 and gives 2.4.
            thickness /= factorX;
            // Math.Round rounds halves to even, so a factor of 2.5 becomes 2.
            factorX = (int)Math.Round(factorX);
            // A factor below 0.5 rounds to 0; it is replaced by 1 so the thickness is not zeroed.
            factorX = factorX <= 0 ? 1 : factorX;
            thickness *= factorX;
            return thickness;
        }
    }
}
