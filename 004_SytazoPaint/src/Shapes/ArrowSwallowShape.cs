/*
 * Builds an arrow with a forked, swallow-tail end from twelve key points and two handles: handle 4
 * sets head length and handle 2 sets shaft thickness. Head length is stored as _arrowScale times
 * MinValue and is re-applied to the head-base points on each redraw. It is clamped against point
 * 2, where the shaft meets the tail, so the head cannot overrun the tail. Thickness is stored in
 * the shaft points' Y values, symmetric about the middle. Mirroring recomputes the ratio from the
 * flipped head point.
 */
using Sytazo.Storage.Standard;
using System;
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 实现向内收缩箭头
    /// </summary>
    internal class ArrowSwallowShape : ShapeBase
    {
        /// <summary>
        /// 箭头头部水平宽度与 MinValue 的比例
        /// </summary>
        private double _arrowScale = 0.6;

        public ArrowSwallowShape()
        {
            // Points run clockwise from the upper tail fork (0, 1) to the top tail join (2), head
            // base top (3, 4), tip (5), head base bottom (6, 7), bottom tail join (8), lower tail
            // fork (9, 10) and the notch (11).
            KeyPoints = new System.Windows.Media.PointCollection()
            {
                new Point(0, 5),
                new Point(15, 5),
                new Point(25, 20),
                new Point(110, 20),
                new Point(110, 0),
                new Point(150, 30),
                new Point(110, 60),
                new Point(110, 40),
                new Point(25, 40),
                new Point(15, 55),
                new Point(0, 55),
                new Point(10, 30)
            };
        }
        public override void RedrawGeometry()
        {
            SetArrowPoints(MinValue);
            base.RedrawGeometry();

        }

        /// <summary>
        /// 设置箭头的显示
        /// </summary>
        /// <param name="minValue"></param>
        private void SetArrowPoints(Double minValue)
        {
            var pointIndexes = new System.Collections.Generic.List<int>
            {
                3,
                4,
                6,
                7
            };
            // When not mirrored, the head base lies _arrowScale * minValue in from the right edge
            // but never left of point 2; e.g. width 150, minValue 60 and scale 0.6 give 114, while
            // scale 2.5 gives 0, which is clamped to point 2's X (25 by default).
            var newX = Size.Width - _arrowScale * minValue;
            if (!IsMirror)
            {
                newX = newX < KeyPoints[2].X ? KeyPoints[2].X : newX;
            }
            else
            {
                // When mirrored, the length runs from the left edge and is capped at point 2's X.
                newX = _arrowScale * minValue;
                newX = newX < KeyPoints[2].X ? newX : KeyPoints[2].X;
            }
            foreach (var pointIndex in pointIndexes)
            {
                KeyPoints[pointIndex] = new Point(newX, KeyPoints[pointIndex].Y);
            }
        }

        /// <summary>
        /// 清理及构造输入点
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            var newX = Size.Width - _arrowScale * MinValue;
            if (!IsMirror)
            {
                newX = newX < KeyPoints[2].X ? KeyPoints[2].X : newX; 
            }
            else
            {
                newX = _arrowScale * MinValue;
                newX = newX < KeyPoints[2].X ? newX : KeyPoints[2].X;
            }
            // Handle 4 is on the head-base line at the same clamped X that SetArrowPoints uses;
            // handle 2 is on the tail join, which sets shaft thickness.
            ControlPoints.Add(4,new Point(newX, KeyPoints[4].Y));
            ControlPoints.Add(2,KeyPoints[2]);
        }

        /// <summary>
        /// 根据拖动改变后输入点，改变形状
        /// </summary>
        /// <param name="index">绘制开始点拖动</param>
        /// <param name="point">绘制结束点拖动</param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count )
            {
                return;
            }
            var newx = index == 4 ? point.X : ControlPoints[index].X;
            var newy = index == 4 ? ControlPoints[index].Y : point.Y;

            if (index == 4)
            {
                // The allowed range depends on which side of point 2 the head currently lies: on
                // the right it is [point 2 X, Width], on the left it is [0, point 2 X].
                if (KeyPoints[4].X > KeyPoints[2].X)
                {
                    if (newx < KeyPoints[2].X)
                    {
                        newx = KeyPoints[2].X;
                    }
                    else if (newx > Size.Width)
                    {
                        newx = Size.Width;
                    }
                }
                else
                {
                    if (newx > KeyPoints[2].X)
                    {
                        newx = KeyPoints[2].X;
                    }
                    else if (newx < 0)
                    {
                        newx = 0;
                    }
                }
            }
            else
            {
                // The shaft's top edge is kept between point 1's Y and half the height, so it
                // never rises above the fork and the mirrored bottom edge never crosses it; e.g.
                // with height 60, y 2 becomes 5 and y 40 becomes 30.
                if (newy < KeyPoints[1].Y)
                {
                    newy = KeyPoints[1].Y;
                }
                else if (newy > Size.Height / 2)
                {
                    newy = Size.Height / 2;
                }
            }
            var newPoint = new Point(newx, newy);
            KeyPoints[index] = newPoint;
            ControlPoints[index] = newPoint;
            if (index == 4)
            {
                if (!IsMirror)
                {
                    // Head length becomes a ratio again, measured from the right edge unless
                    // mirrored; RedrawGeometry then moves points 3, 4, 6 and 7.
                    _arrowScale = (Size.Width - newPoint.X) / MinValue;
                }
                else
                {
                    _arrowScale = newPoint.X / MinValue;
                }
            }
            else
            {
               // Points 2 and 3 share the top edge, and points 7 and 8 get Height - newy so the
               // shaft stays centred.
               KeyPoints[3] = new Point(KeyPoints[3].X, newy);
               KeyPoints[7] = new Point(KeyPoints[7].X, Size.Height - newy);
               KeyPoints[8] = new Point(KeyPoints[8].X, Size.Height - newy);
            }
            RedrawGeometry();
        }

        /// <summary>
        /// 获取图形改变后的保存项
        /// </summary>
        /// <returns></returns>
        public override Geometry GetGeometrySaveInfo()
        {
            var presetGeometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString()
            };
            // The order is shaft (Id 2) then head (Id 4); loading reads the entries by position.
            presetGeometry.Adjusts = new System.Collections.Generic.List<AdjustSaveInfo>()
            {
                new AdjustSaveInfo(){Id = "2",ScaleY = KeyPoints[2].Y / Size.Height},
                new AdjustSaveInfo(){Id = "4",ScaleX = _arrowScale}
            };
            return presetGeometry;
        }

        /// <summary>
        /// 根据保存项设置图形属性
        /// </summary>
        /// <param name="saveInfo"></param>
        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var geometry = saveInfo.Geometry as PresetGeometry;
            if (geometry == null)
            {
                return;
            }
            var adjustInfos = geometry.Adjusts;
            if (adjustInfos == null)
            {
                return;
            }
            // Points 2 and 3 get ScaleY * Height and points 7 and 8 get the mirrored bottom edge.
            // This method does not redraw.
            var indexs = new System.Collections.Generic.List<int>
            {
                2,
                3,
                7,
                8
            };
            foreach (var index in indexs)
            {
                if (index < 4)
                {
                    KeyPoints[index] = new Point(KeyPoints[index].X, adjustInfos[0].ScaleY * Size.Height);
                }
                else
                {
                    KeyPoints[index] = new Point(KeyPoints[index].X, (1 - adjustInfos[0].ScaleY) * Size.Height);
                }
            }
            _arrowScale = adjustInfos[1].ScaleX;
        }

        /// <summary>
        /// 对图形进行镜像
        /// </summary>
        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            // The ratio is rebuilt from the mirrored point 4 before the control points and
            // geometry, because both of them read _arrowScale.
            if (IsMirror)
            {
                _arrowScale = KeyPoints[4].X / MinValue;
            }
            else
            {
                _arrowScale = (Size.Width - KeyPoints[4].X) / MinValue;
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
