/*
 * Draws a double-headed block arrow as one closed polygon of ten key points. Both heads share one
 * length, adjustValue times MinValue, capped at half the width so that the heads stay equal and
 * never cross. A horizontal handle sets that length and a vertical handle sets shaft thickness.
 * DrawPreviewGeometry applies a drag and redraws, and the save methods store adjustValue and the
 * shaft offset.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Storage;
using Sytazo.Storage.Standard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    class ArrowStartEndShape : ShapeBase
    {
        //起点和终点箭头比例，长度比例值对应起点与终点宽度大小相等（相当于需要设定的参考值）
        double adjustValue = 0.5;

        public ArrowStartEndShape()
        {
            // The outline starts at the left tip (0), runs along the top to the right tip (5),
            // then back along the bottom to point 9.
            KeyPoints = new PointCollection()
            {
                ///    (1) +-------+ (4)
                ///       /         \
                ///   +--| +-----+ |--+
                ///   |(2)|⑤ ④③ |(7)|
                ///   |   |       |   |
                ///   |⑥(3) ⑦⑧ (6)|   |
                ///   +--| +-----+ |--+
                ///       \         /
                /// (0) +--+ (5) +--+ (9)
                /// (8)
                new Point(0, 30),        //起点箭头起点
                new Point(40, 0),      //起点箭头上点
                new Point(40, 20),      //终点箭头三角形顶点1
                new Point(110, 20),      //终点箭头三角形顶点1
                new Point(110, 0),      //终点箭头上
                new Point(150, 30),    //终点箭头终点
                new Point(110, 60),    //终点箭头三角形顶点2
                new Point(110, 40),      //终点箭头下
                new Point(40, 40),      //起点箭头下
                new Point(40, 60)        //起点箭头下终点
            };
        }

        /// <summary>
        /// 重绘起点箭头的几何图形
        /// </summary>
        public override void RedrawGeometry()
        {
            // Recomputes both head bases before drawing.
            SetArrowPoints(MinValue);
            if (KeyPoints.Count < 1)
            {
                return;
            }
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                //设置一个横线，否则不会显示
                if (KeyPoints[8].Y - KeyPoints[2].Y < double.Epsilon)
                {
                    // Compares the left shaft edges; the nudges are written into KeyPoints and so
                    // remain after this call.
                    KeyPoints[2] = new Point(KeyPoints[2].X, KeyPoints[2].Y - 0.25);
                    KeyPoints[3] = new Point(KeyPoints[3].X, KeyPoints[3].Y - 0.15);
                    KeyPoints[7] = new Point(KeyPoints[7].X, KeyPoints[7].Y + 0.25);
                    KeyPoints[8] = new Point(KeyPoints[8].X, KeyPoints[8].Y + 0.25);
                }
                ctx.BeginFigure(KeyPoints[0], true, true);
                ctx.LineTo(KeyPoints[1], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[2], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[3], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[4], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[5], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[6], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[7], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[8], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[9], true, IsSmoothJoin);
            }
            BaseGeometry = geometry;
            InvalidateVisual();
        }

        private void SetArrowPoints(double minValue)
        {
            // Left base points 1, 2, 8 and 9 go to x, and right base points 3, 4, 6 and 7 go to
            // Width minus x. Width 150, MinValue 60 and adjustValue 0.5 give 30 and 120. With
            // Width 50, x is capped at 25 and the two bases meet in the middle.
            int[] idxs = { 1, 2, 8, 9 };
            int[] idxs1 = { 3, 4, 6, 7 };
            double x = adjustValue * minValue;
            x = (x > Size.Width / 2) ? Size.Width / 2 : x;
            foreach (int idx in idxs)
            {
                KeyPoints[idx] = new Point(x, KeyPoints[idx].Y);
            }
            foreach (int idx in idxs1)
            {
                KeyPoints[idx] = new Point(Size.Width - x, KeyPoints[idx].Y);
            }
        }

        /// <summary>
        /// Handle 1 sits on the left head base at the top, and handle 3 on the right shaft corner;
        /// they mirror each other about the centre.
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            double x = adjustValue * MinValue;
            x = x > Size.Width / 2 ? Size.Width / 2 : x;
            ControlPoints.Add(1, new Point(x, KeyPoints[1].Y));
            ControlPoints.Add(3, new Point(Size.Width - x, KeyPoints[3].Y));
        }
        /// <summary>
        /// 绘制起点箭头的预览效果
        /// </summary>
        /// <param name="index">绘制预览的控制点索引</param>
        /// <param name="point">绘制预览的控制点坐标</param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index >= KeyPoints.Count || index < 0)
            {
                return;
            }
            // Handle 1 moves only horizontally; handle 3 and any other index move only vertically.
            double pointX = (index == 1) ? point.X : ControlPoints[index].X;
            double pointY = (index == 1) ? ControlPoints[index].Y : point.Y;
            // Clamped to the left half, which matches the cap in SetArrowPoints.
            if (index == 1)
            {
                pointX = pointX < 0 ? 0 : pointX;
                pointX = pointX > Size.Width / 2 ? Size.Width / 2 : pointX;
            }
            else
            {
                pointY = pointY < 0 ? 0 : pointY;
                pointY = pointY > Size.Height / 2 ? Size.Height / 2 : pointY;
            }

            Point point1 = new Point(pointX, pointY);
            KeyPoints[index] = point1;
            ControlPoints[index] = point1;
            if (index == 1)
            {
                // adjustValue comes straight from x, so x 45 with MinValue 60 gives 0.75; handle 3
                // moves to the mirrored x.
                adjustValue = point1.X / MinValue;
                ControlPoints[3] = new Point(Size.Width - pointX, KeyPoints[3].Y);
            }
            else
            {
                // Point 3 was set above; point 2 joins it on the top edge, and points 7 and 8 go
                // to Height minus y, keeping the shaft centred.
                KeyPoints[2] = new Point(KeyPoints[2].X, pointY);
                KeyPoints[7] = new Point(KeyPoints[7].X, Size.Height - pointY);
                KeyPoints[8] = new Point(KeyPoints[8].X, Size.Height - pointY);
            }
            RedrawGeometry();
        }

        /// <summary>
        /// These entries are read back by position, so adjustValue must stay first and the shaft
        /// fraction second.
        /// </summary>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            PresetGeometry preset = new PresetGeometry();
            preset.GeometryType = ShapeType.ToString();
            preset.Adjusts = new List<AdjustSaveInfo>()
            {
                new AdjustSaveInfo() { Id = "1", ScaleX = adjustValue },
                new AdjustSaveInfo() { Id = "3", ScaleY = KeyPoints[3].Y / Size.Height }
            };
            return preset;
        }
        /// <summary>
        /// Restores the shaft from adjusts[1] (top at ScaleY times Height, bottom mirrored) and the
        /// head length from adjusts[0]. Head x positions are set at the next redraw.
        /// </summary>
        public override void SetGeometrySaveInfo(Storage.SaveInfo.ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }
            IList<AdjustSaveInfo> adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjusts == null)
            {
                return;
            }

            foreach (int i in new int[] { 2, 3, 7, 8 })
            {
                if (i < 4)
                {
                    KeyPoints[i] = new Point(KeyPoints[i].X, adjusts[1].ScaleY * Size.Height);
                    continue;
                }
                KeyPoints[i] = new Point(KeyPoints[i].X, (1 - adjusts[1].ScaleY) * Size.Height);
            }
            adjustValue = adjusts[0].ScaleX;
        }
    }
}
