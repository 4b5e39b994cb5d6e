/*
 * Draws a single-headed block arrow as one closed polygon of seven key points, with two drag
 * handles: one for shaft thickness and one for head length. Head length is kept as adjustValue, a
 * multiple of MinValue, and each RedrawGeometry call turns it back into x positions for the
 * current Size. DrawPreviewGeometry applies a drag and then redraws, while the save methods store
 * the shaft offset and adjustValue. IsMirror decides whether the head is measured from the right
 * edge or the left.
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
    class ArrowEndShape : ShapeBase
    {
        //倍数辅助计算平衡箭头
        double adjustValue = 0.6;

        public ArrowEndShape()
        {
            // 终点箭头 关键点坐标位置描述
            KeyPoints = new PointCollection()
            {
                ///         ⑤ +--+ (6)
                ///            |  \
                /// (1)+-----+|   +(4)
                ///    |③  ②|  /
                ///    |     |  /
                ///    |④    ||\
                /// (0)+-----+| \
                ///         (2)\+  (3)  
                new Point(0, 20),        //终点箭头起点
                new Point(110, 20),      //终点箭头三角形顶点
                new Point(110, 0),      //终点箭头三角形上点
                new Point(150, 30),    //终点箭头终点
                new Point(110, 60),    //终点箭头三角形下点
                new Point(110, 40),      //终点箭头下
                new Point(0, 40)        //终点箭头下起点
            };
        }

        /// <summary>
        /// 重绘终点箭头的几何图形
        /// </summary>
        public override void RedrawGeometry()
        {
            // Runs first so that changes to adjustValue, Size or IsMirror appear in this drawing.
            SetArrowPoints(MinValue);
            if (KeyPoints.Count < 1)
            {
                return;
            }

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                //设置一个横线，否则不会显示
                if (KeyPoints[6].Y - KeyPoints[0].Y < double.Epsilon)
                {
                    // These nudges are written into KeyPoints, so the 0.5-unit shaft persists and
                    // is what GetGeometrySaveInfo later saves.
                    KeyPoints[0] = new Point(KeyPoints[0].X, KeyPoints[0].Y - 0.25);
                    KeyPoints[1] = new Point(KeyPoints[1].X, KeyPoints[1].Y - 0.25);
                    KeyPoints[5] = new Point(KeyPoints[5].X, KeyPoints[5].Y + 0.25);
                    KeyPoints[6] = new Point(KeyPoints[6].X, KeyPoints[6].Y + 0.25);
                }
                ctx.BeginFigure(KeyPoints[0], true, true);
                ctx.LineTo(KeyPoints[1], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[2], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[3], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[4], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[5], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[6], true, IsSmoothJoin);
            }
            BaseGeometry = geometry;
            InvalidateVisual();
        }

        /// <summary>
        /// Places the head base at points 1, 2, 4 and 5. Unmirrored, it is measured from the right:
        /// Width 150, MinValue 60 and adjustValue 0.6 give 114, floored at 0. Mirrored, it is 36,
        /// capped at Width.
        /// </summary>
        private void SetArrowPoints(double minValue)
        {
            int[] idxs = { 1, 2, 4, 5 };
            double x = Size.Width - adjustValue * minValue;
            if (!IsMirror)
            {
                x = x < 0 ? 0 : x;
            }
            else
            {
                x = adjustValue * minValue;
                x = x > Size.Width ? Size.Width : x;
            }
            foreach (int idx in idxs)
            {
                KeyPoints[idx] = new Point(x, KeyPoints[idx].Y);
            }
        }

        /// <summary>
        /// Each handle is keyed by the key point it moves: 0 sits on the shaft's top left and 2 on
        /// the head base. Handle 2 is placed with the same formula and clamps as SetArrowPoints.
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            double x = Size.Width - adjustValue * MinValue;
            if(!IsMirror)
            {
                x = x < 0 ? 0 : x;
            }
            else
            {
                x = adjustValue * MinValue;
                x = x > Size.Width ? Size.Width : x;
            }
            ControlPoints.Add(0, KeyPoints[0]);
            ControlPoints.Add(2, new Point(x, KeyPoints[2].Y));
        }

        /// <summary>
        /// 绘制终点箭头的预览效果
        /// </summary>
        /// <param name="index">绘制预览的控制点索引</param>
        /// <param name="point">绘制预览的控制点坐标</param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index >= KeyPoints.Count || index < 0)
            {
                return;
            }
            // Handle 0 moves only vertically and handle 2 only horizontally; the other coordinate
            // comes from the stored handle.
            double pointX = (index == 0) ? ControlPoints[index].X : point.X;
            double pointY = (index == 0) ? point.Y : ControlPoints[index].Y;
            if (index == 2)
            {
                pointX = pointX < 0 ? 0 : pointX;
                pointX = pointX > Size.Width ? Size.Width : pointX;
            }
            else
            {
                pointY = pointY < 0 ? 0 : pointY;
                pointY = pointY > Size.Height / 2 ? Size.Height / 2 : pointY;
            }

            Point point1 = new Point(pointX, pointY);
            KeyPoints[index] = point1;
            ControlPoints[index] = point1;
            // Keeps the shaft centred: y 25 in a 60-high shape puts points 0 and 1 at 25 and
            // points 5 and 6 at 35.
            if (index == 0)
            {
                var end = KeyPoints.Count - 1;
                KeyPoints[end] = new Point(KeyPoints[end].X, Size.Height - pointY);
                KeyPoints[end - 1] = new Point(KeyPoints[end - 1].X, Size.Height - pointY);
                KeyPoints[index + 1] = new Point(KeyPoints[index + 1].X, pointY);
            }
            else
            {
                // Turns x back into adjustValue so the redraw reproduces it: Width 150, x 120 and
                // MinValue 60 give 0.5.
                if (!IsMirror)
                {
                    adjustValue = (Size.Width - point1.X) / MinValue;
                }
                else
                {
                    adjustValue = point1.X / MinValue;
                }
            }
            RedrawGeometry();
        }

        /// <summary>
        /// SetGeometrySaveInfo reads these entries by position, not by Id, so their order must
        /// stay.
        /// </summary>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            PresetGeometry preset = new PresetGeometry();
            preset.GeometryType = ShapeType.ToString();
            preset.Adjusts = new AdjustSaveInfo[2]
            {
                new AdjustSaveInfo() { Id = "0", ScaleY = KeyPoints[0].Y / Size.Height },
                new AdjustSaveInfo() { Id = "2", ScaleX = adjustValue }
            };
            return preset;
        }

        /// <summary>
        /// Needs a PresetGeometry with at least two adjusts; for example, ScaleY 0.3 at height 60
        /// puts the shaft edges at 18 and 42. The x positions follow at the next redraw.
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
            foreach (int i in new int[] { 0, 1, 5, 6 })
            {
                if (i < 2)
                {
                    KeyPoints[i] = new Point(KeyPoints[i].X, adjusts[0].ScaleY * Size.Height);
                    continue;
                }
                KeyPoints[i] = new Point(KeyPoints[i].X, (1 - adjusts[0].ScaleY) * Size.Height);
            }
            adjustValue = adjusts[1].ScaleX;
        }

        /// <summary>
        /// adjustValue is re-derived from point 2 after SetKeypointsSymmetry, measured from the
        /// left when mirrored, so the redraw keeps the head where that call put it.
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            if(IsMirror)
            {
                adjustValue = KeyPoints[2].X / MinValue;
            }
            else
            {
                adjustValue = (Size.Width - KeyPoints[2].X) / MinValue;
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
