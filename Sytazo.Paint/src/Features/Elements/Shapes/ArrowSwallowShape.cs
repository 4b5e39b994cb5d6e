/*
 * Draws a block arrow with a notched, swallow-tailed rear as one closed polygon of twelve key
 * points; point 11 is the inner corner of the notch between tail points 0 and 10. One handle sets
 * head length, kept as adjustValue times MinValue, and the other moves the shaft edges. The head
 * base is clamped against point 2's x so it stays on the head's side of the shaft's rear corner.
 * DrawPreviewGeometry applies a drag and redraws, SetSymmetry flips direction, and the save
 * methods store the shaft offset and adjustValue.
 */
using Sytazo.Storage.Standard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    class ArrowSwallowShape : ShapeBase
    {
        //倍数辅助计算平衡箭头
        double adjustValue = 0.6;

        public ArrowSwallowShape()
        {
            // The outline runs from tail corner 0 along the top edge to head tip 5, back along the
            // bottom edge to tail corner 10, then into the notch at 11.
            KeyPoints = new PointCollection()
            {
                ///  (1)+-----+ (2)
                ///     |  ⑤   \
                ///     |③    ④ +(4)
                ///     | \  / /
                /// (0)+ (3) /+
                ///     | / \ \
                ///     | \  \ \
                ///     |⑥    ⑦+(7)
                ///    |  ⑧    | \
                /// (10)+-----+ (9)(11)
                new Point(0, 5),         //箭头燕尾点
                new Point(15, 5),        //箭头矩形左上点
                new Point(25, 20),       //箭头三角形左点
                new Point(110, 20),      //箭头三角形右上点
                new Point(110, 0),      //箭头三角形上点
                new Point(150, 30),    //箭头尖角点
                new Point(110, 60),    //箭头三角形下点
                new Point(110, 40),      //箭头三角形右下点
                new Point(25, 40),       //箭头三角形左点
                new Point(15, 55),       //箭头矩形左下点
                new Point(0, 55),        //箭头燕尾点
                new Point(10, 30)      //箭头移动调节点
            };
        }

        /// <summary>
        /// 重绘箭头的几何图形
        /// </summary>
        public override void RedrawGeometry()
        {
            // Recomputes the head base before drawing.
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
                    // Compares the shaft's rear corners; the nudges are written into KeyPoints, so
                    // they persist.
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
                ctx.LineTo(KeyPoints[10], true, IsSmoothJoin);
                ctx.LineTo(KeyPoints[11], true, IsSmoothJoin);
            }
            BaseGeometry = geometry;
            InvalidateVisual();
        }

        /// <summary>
        /// Places the head base at points 3, 4, 6 and 7. Unmirrored, Width 150, MinValue 60 and
        /// adjustValue 0.6 give 114; the value is raised to point 2's x if smaller, so with Width
        /// 50 the result of 14 becomes 25. Mirrored, x is 36, lowered to point 2's x if larger.
        /// </summary>
        private void SetArrowPoints(double minValue)
        {
            int[] idxs = { 3, 4, 6, 7 };
            double x = Size.Width - adjustValue * minValue;
            if (!IsMirror)
            {
                x = x < KeyPoints[2].X ? KeyPoints[2].X : x;
            }
            else
            {
                x = adjustValue * minValue;
                x = x < KeyPoints[2].X ? x : KeyPoints[2].X;
            }
            foreach (int idx in idxs)
            {
                KeyPoints[idx] = new Point(x, KeyPoints[idx].Y);
            }
        }

        /// <summary>
        /// Handle 4 sits on the head base at the head's top y, using the formula from
        /// SetArrowPoints; handle 2 sits on the shaft's rear top corner.
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            double x = Size.Width - adjustValue * MinValue;
            if (!IsMirror)
            {
                x = x < KeyPoints[2].X ? KeyPoints[2].X : x;
            }
            else
            {
                x = adjustValue * MinValue;
                x = x < KeyPoints[2].X ? x : KeyPoints[2].X;
            }
            ControlPoints.Add(4, new Point(x, KeyPoints[4].Y));
            ControlPoints.Add(2, KeyPoints[2]);
        }

        /// <summary>
        /// 绘制形状的预览效果
        /// </summary>
        /// <param name="index">绘制预览的控制点索引</param>
        /// <param name="point">绘制预览的控制点坐标</param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index >= KeyPoints.Count || index < 0)
            {
                return;
            }
            // Handle 4 moves only horizontally; other indexes move only vertically.
            double pointX = (index == 4) ? point.X : ControlPoints[index].X;
            double pointY = (index == 4) ? ControlPoints[index].Y : point.Y;
            // Keeps handle 4 between point 2 and the right edge, or between the left edge and
            // point 2 when mirrored. This is the same bound that SetArrowPoints applies.
            if (index == 4)
            {
                if (!IsMirror)
                {
                    if (pointX < KeyPoints[2].X)
                    {
                        pointX = KeyPoints[2].X;
                    }
                    else if (pointX > Size.Width)
                    {
                        pointX = Size.Width;
                    }
                }
                else
                {
                    if (pointX > KeyPoints[2].X)
                    {
                        pointX = KeyPoints[2].X;
                    }
                    else if (pointX < 0)
                    {
                        pointX = 0;
                    }
                }
            }
            else
            {
                // The shaft top stays between the tail top (point 1) and the middle, so the shaft
                // can close to a line but cannot rise above the tail corner.
                if (pointY < KeyPoints[1].Y)
                {
                    pointY = KeyPoints[1].Y;
                }
                else if (pointY > Size.Height / 2)
                {
                    pointY = Size.Height / 2;
                }
            }

            Point point1 = new Point(pointX, pointY);
            KeyPoints[index] = point1;
            ControlPoints[index] = point1;
            if (index == 4)
            {
                // Turns x back into adjustValue: Width 150, x 120 and MinValue 60 give 0.5;
                // mirrored, x 30 also gives 0.5.
                if (!IsMirror)
                {
                    adjustValue = (Size.Width - point1.X) / MinValue;
                }
                else
                {
                    adjustValue = point1.X / MinValue;
                }
            }
            else
            {
                // Point 2 was set above; point 3 joins the top edge, and points 7 and 8 go to
                // Height minus y, keeping the shaft centred. Points 1 and 9 stay where they are.
                KeyPoints[3] = new Point(KeyPoints[3].X, pointY);
                KeyPoints[7] = new Point(KeyPoints[7].X, Size.Height - pointY);
                KeyPoints[8] = new Point(KeyPoints[8].X, Size.Height - pointY);
            }
            RedrawGeometry();
        }

        /// <summary>
        /// These entries are read back by position, so the shaft fraction must stay first.
        /// </summary>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            PresetGeometry preset = new PresetGeometry();
            preset.GeometryType = ShapeType.ToString();
            preset.Adjusts = new List<AdjustSaveInfo>()
            {
                new AdjustSaveInfo() { Id = "2", ScaleY = KeyPoints[2].Y / Size.Height },
                new AdjustSaveInfo() { Id = "4", ScaleX = adjustValue }
            };
            return preset;
        }
        /// <summary>
        /// Restores the shaft edges from adjusts[0], so ScaleY 1/3 at height 60 gives 20 and 40,
        /// and restores adjustValue from adjusts[1]. Head x follows at the next redraw.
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
                    KeyPoints[i] = new Point(KeyPoints[i].X, adjusts[0].ScaleY * Size.Height);
                    continue;
                }
                KeyPoints[i] = new Point(KeyPoints[i].X, (1 - adjusts[0].ScaleY) * Size.Height);
            }
            adjustValue = adjusts[1].ScaleX;
        }

        /// <summary>
        /// Re-derives adjustValue from point 4 after SetKeypointsSymmetry, measuring from the left
        /// edge when mirrored and from the right otherwise, then rebuilds the handles and redraws.
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            if (IsMirror)
            {
                adjustValue = KeyPoints[4].X / MinValue;
            }
            else
            {
                adjustValue = (Size.Width - KeyPoints[4].X) / MinValue;
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
